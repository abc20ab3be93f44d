// Stand-in for Google's Unity plugin GooglePlayDownloader (APK expansion files): the expansion folder
// is the game's data folder and the main expansion file is main.obb there. A fetch "downloads" it at
// once as a blank file (there is no network here; the game's data are in its Resources).
using System.IO;
using UnityEngine;

public static class GooglePlayDownloader
{
	/// <summary>The folder that holds the expansion files: the game's data folder.</summary>
	public static string GetExpansionFilePath() {
		return Application.persistentDataPath;
	}

	/// <summary>The main expansion file, or null while it is not in the folder.</summary>
	public static string GetMainOBBPath(string expansionFilePath) {
		if (expansionFilePath == null) {
			return null;
		}
		string path = Path.Combine(expansionFilePath, "main.obb");
		return File.Exists(path) ? path : null;
	}

	/// <summary>No patch file: null.</summary>
	public static string GetPatchOBBPath(string expansionFilePath) {
		return null;
	}

	/// <summary>Writes the main expansion file into the expansion folder.</summary>
	public static void FetchOBB() {
		string path = Path.Combine(GetExpansionFilePath(), "main.obb");
		File.WriteAllBytes(path, new byte[0]);
		Debug.Log("GooglePlayDownloader: fetched the expansion file " + path);
	}
}
