using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using File = PortableIO.File;

/// <summary>
/// Writes one snapshot of the level's states for the current player. The constructor runs on the
/// main thread and does the engine calls (player, level name, PlayerPrefs); Save() runs on the
/// save thread and only writes the file.
/// </summary>
public class GameStateSave
{
	private GameState m_Container;
	private string m_FilePath;

	public GameStateSave(GameState container)
	{
		m_Container = container;

		GameStateManager manager = Singleton<GameStateManager>.Instance;
		string player = manager.CurrentPlayer;
		// Without a player there is nobody to resume: nothing is written.
		if (string.IsNullOrEmpty(player))
			return;
		m_FilePath = manager.PlayerFilePath(player);

		// The level to resume into.
		PlayerPrefs.SetString(manager.PlayerPrefsKey(player), Application.loadedLevelName);
		PlayerPrefs.Save();
	}

	public void Save()
	{
		if (m_FilePath == null)
			return;
		try
		{
			using (MemoryStream ms = new MemoryStream())
			{
				new BinaryFormatter().Serialize(ms, m_Container);
				using (Stream file = File.GetWriteStream(m_FilePath))
				{
					ms.WriteTo(file);
				}
			}
		}
		catch (Exception e)
		{
			// An exception must not leave the save thread: it would end the whole program.
			Debug.LogError("Could not save the game state to " + m_FilePath + ": " + e.Message);
		}
	}
}
