using System.Collections.Generic;

/// <summary>
/// Knows which finished level is followed by a cutscene: the last level of each region of the
/// story. The table is kept here in code; CutsceneMenu plays the id it returns.
/// </summary>
public class CutsceneManager : Singleton<CutsceneManager>
{
	private static readonly Dictionary<string, string> LEVEL_CUTSCENES = new Dictionary<string, string>
	{
		{ "a06", "CutA06" },
		{ "b10", "CutB10" },
		{ "c10", "CutC10" },
		{ "d09", "CutD09" },
		// The last level of the game: its cutscene is the last one.
		{ "e10", "CutE10" }
	};

	/// <summary>
	/// The cutscene that follows the given level scene, or null when none does.
	/// </summary>
	public string GetLevelCutscene(string sceneName)
	{
		string cutscene;
		if (sceneName != null && LEVEL_CUTSCENES.TryGetValue(sceneName, out cutscene))
		{
			return cutscene;
		}

		return null;
	}
}
