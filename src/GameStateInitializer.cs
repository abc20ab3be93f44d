using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Added by GameStateManager when a saved level is resumed: waits a frame, so that the level's
/// StateBehaviours have registered and started, then loads their saved state and goes away.
/// </summary>
public class GameStateInitializer : MonoBehaviour
{
	IEnumerator Start()
	{
		yield return null;

		try
		{
			Singleton<GameStateManager>.Instance.LoadInternal();
		}
		catch (Exception e)
		{
			// A state that cannot be read is dropped, so it is not offered again.
			Debug.LogError("Could not load the game state: " + e.Message);
			Singleton<GameStateManager>.Instance.Delete();
		}

		Destroy(gameObject);
	}
}
