// The level's creatures and pickups, laid out from the level's row as the rest of the level:
// a ghost home for each ghost that a goal asks for ("banish ghost 2"; ObjectKinds "ghost"), a
// burglar door on levels with a vandal limit (VandalsMaxCount), on ThiefMode levels the guards
// (tagged "ThiefModeSecurityGuards") and the fields that the thief is sent to, a water tank on
// levels with water in stock, and the pickups of the builder's Pickups column ("coin 3 buoy 2
// cashstatue 1"; buoys float on the river, tagged "CoinBuoy").
using System;
using System.Collections.Generic;
using UnityEngine;
using static SceneKit;

public static partial class Scenes
{
	static void LevelCreatures(Layout level)
	{
		if (level.Data.VandalsMaxCount > 0)
		{
			// Burglars come in at the far corner of the grid, which never holds an object.
			Field door = level.Grid[Cols - 1, Rows - 1];
			GameObject go = Obj("burglarDoor", null, door.transform.position + new Vector3(0, 0, -1));
			Sprite(go, ObjSize, ObjSize);
			BurglarSpawner spawner = go.AddComponent<BurglarSpawner>();
			spawner.m_SpawnField = door;
			spawner.m_SpawnInterval = new Vector2(5f, 10f);
			spawner.m_BurglarPrefab = Engine.Prefab(() => CreaturePrefab("burglar", typeof(Burglar)));
		}

		if (level.Data.SpecialValue == "ThiefMode")
		{
			foreach (Field f in level.Grid)
			{
				Box(f.gameObject, Step, Step);
				f.gameObject.AddComponent<FieldThiefMode>();
			}
			// Two guards on fields that hold no object, each watching his field and its neighbours.
			int[,] posts = { { 3, Rows - 2 }, { 8, 2 } };
			for (int i = 0; i < posts.GetLength(0); i++)
			{
				Field post = level.Grid[posts[i, 0], posts[i, 1]];
				GameObject guard = Obj("guard" + (i + 1), null, post.transform.position + new Vector3(0, 0, -1));
				Sprite(guard, 30, 40);
				guard.tag = "ThiefModeSecurityGuards";
				guard.AddComponent<SecurityguardThiefMode>().m_Field = post;
			}
		}

		if (level.Data.WaterMana > 0)
		{
			GameObject tank = Obj("watertank", null, level.Grid[1, MidRow + 1].transform.position + new Vector3(0, 0, -1));
			Sprite(tank, ObjSize, ObjSize);
			tank.AddComponent<FrameAssist>().Frames = Frames("watertank_", 2, ObjSize, ObjSize);
			tank.AddComponent<WaterTank>();
		}

		string[] pickups = Pickups(Application.loadedLevelName).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		int buoyRow = 0;
		for (int p = 0; p + 1 < pickups.Length; p += 2)
		{
			string kind = pickups[p];
			for (int i = 1; i <= Utils.ToInt(pickups[p + 1], 0); i++)
			{
				bool buoy = kind == "buoy";
				if (buoy && !level.Data.HasWater) break;
				// Buoys from the river's ends inwards, away from the pier's boats in the middle rows.
				Vector3 at = buoy ? level.Grid[RiverCol, buoyRow % 2 == 0 ? buoyRow / 2 : Rows - 1 - buoyRow / 2].transform.position : level.Take(false);
				if (buoy) buoyRow++;
				GameObject go = Obj(kind + i, null, at + new Vector3(0, 0, -1));
				Sprite(go, 30, 30);
				Box(go, 30, 30);
				if (buoy) go.tag = "CoinBuoy";
				Coin coin = (Coin)go.AddComponent(kind == "cashstatue" ? typeof(CashStatue) : typeof(Coin));
				if (coin is CashStatue) coin.m_Value = 2;
			}
		}
	}

	/// <summary>A home that lets out ghosts to be banished; the goal counts them by their id.</summary>
	static GameObject GhostHomeObj(string id, Layout level)
	{
		GameObject go = Obj(id, null, level.Take(false) + new Vector3(0, 0, 1));
		Sprite(go, ObjSize, ObjSize);
		GhostSpawner home = go.AddComponent<GhostSpawner>();
		home.m_MaxGhosts = 2;
		home.m_SpawnInterval = new Vector2(4f, 8f);
		home.m_GhostPrefab = Engine.Prefab(() =>
		{
			GameObject g = CreaturePrefab(id, typeof(Ghost));
			Obj("GostParticles", g.transform, typeof(Animator));
			return g;
		});
		return go;
	}

	/// <summary>A creature that workers are sent to: its fake obstacle (woken first) stands in for it
	/// on the grid and takes the taps.</summary>
	static GameObject CreaturePrefab(string id, Type creature)
	{
		GameObject go = LevelObj(id, Vector3.zero, 2, typeof(Animator), typeof(ObstacleCreatureFake), creature);
		go.GetComponent<BoxCollider2D>().size = new Vector2(40, 50);
		return go;
	}

	/// <summary>The level's cell of the builder's Pickups column of the level table.</summary>
	static string Pickups(string levelId)
	{
		List<List<string>> rows = Utils.ReadSpreadsheet("config/levelManager")[0];
		int col = rows[0].IndexOf("Pickups");
		foreach (List<string> row in rows)
			if (col >= 0 && row[0] == levelId) return row[col];
		return "";
	}
}
