// Stand-in for Google's Unity plugin GooglePlayDownloader (APK expansion files): the expansion folder
// is the game's data folder, and the main expansion file is found already present there; nothing is
// downloaded.
using System.IO;
using UnityEngine;

public static class GooglePlayDownloader
{
	/// <summary>The folder that holds the expansion files: the game's data folder.</summary>
	public static string GetExpansionFilePath() {
		return Application.persistentDataPath;
	}

	/// <summary>The main expansion file, found present (the game's data are in its Resources here).</summary>
	public static string GetMainOBBPath(string expansionFilePath) {
		if (expansionFilePath == null) {
			return null;
		}
		return Path.Combine(expansionFilePath, "main.obb");
	}

	/// <summary>No patch file: null.</summary>
	public static string GetPatchOBBPath(string expansionFilePath) {
		return null;
	}

	public static void FetchOBB() {
		Debug.Log("GooglePlayDownloader: the expansion file is already present, nothing to fetch");
	}
}
