using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using File = PortableIO.File;

/// <summary>
/// Saves and loads the local preferences and each player's profile in Saves/SAVE/, every file
/// with a backup copy beside it. A file that cannot be read is taken from its backup.
/// </summary>
public static class SaveBackupUtils
{
	private const string SAVE_FOLDER = "Saves/SAVE/";
	private const string PREFS_EXTENSION = ".prefs";
	private const string PROFILE_EXTENSION = ".profile";
	private const string BACKUP_EXTENSION = ".bak";

	#region Profile

	public static void SaveProfileWithBackup()
	{
		SaveManager manager = Singleton<SaveManager>.Instance;
		if (manager == null || manager.ProfileData == null || string.IsNullOrEmpty(manager.CurrentPlayer))
			return;

		SaveWithBackup(ProfilePath(manager.CurrentPlayer), manager.ProfileData);
	}

	/// <summary>
	/// Loads the current player's profile. A player with no file gets a new profile; a player
	/// whose file and backup are both unreadable gets one too, and the warning about it is armed.
	/// </summary>
	public static void LoadProfileWithBackup()
	{
		SaveManager manager = Singleton<SaveManager>.Instance;
		string player = manager.CurrentPlayer;
		if (string.IsNullOrEmpty(player))
			return;

		string path = ProfilePath(player);
		bool anyFile = File.Exists(path) || File.Exists(path + BACKUP_EXTENSION);

		SaveData data = (SaveData)LoadWithBackup(path, typeof(SaveData));
		if (data != null)
		{
			manager.ProfileData = data;
			return;
		}

		if (anyFile)
		{
			Debug.LogWarning("Profile of " + player + " could not be read, it is made anew");
			SaveManager.ShowProfileFixWarning = true;
		}
		manager.ProfileData = manager.CreateNewProfile();
		SaveProfileWithBackup();
	}

	public static void DeleteProfileWithBackup(string player)
	{
		if (string.IsNullOrEmpty(player))
			return;

		string path = ProfilePath(player);
		if (File.Exists(path))
			File.Delete(path);
		if (File.Exists(path + BACKUP_EXTENSION))
			File.Delete(path + BACKUP_EXTENSION);
	}

	#endregion

	#region Local player prefs

	/// <summary>
	/// Loads the prefs file; with none readable a new LocalPlayerPrefs is set, whose
	/// CheckWithPlayerPrefs then imports the older PlayerPrefs keys.
	/// </summary>
	public static void LoadLocalPlayerPrefsWithBackup()
	{
		SaveManager manager = Singleton<SaveManager>.Instance;
		LocalPlayerPrefs prefs = (LocalPlayerPrefs)LoadWithBackup(PrefsPath(), typeof(LocalPlayerPrefs));
		if (prefs == null)
			prefs = new LocalPlayerPrefs();
		manager.LocalPlayerPrefs = prefs;
	}

	public static void SaveLocalPlayerPrefsWithBackup()
	{
		SaveManager manager = Singleton<SaveManager>.Instance;
		if (manager == null || manager.LocalPlayerPrefs == null)
			return;

		SaveWithBackup(PrefsPath(), manager.LocalPlayerPrefs);
	}

	#endregion

	#region Helpers

	private static string ProfilePath(string player)
	{
		return SAVE_FOLDER + player + PROFILE_EXTENSION;
	}

	private static string PrefsPath()
	{
		return SAVE_FOLDER + SaveManager.MAIN_FILENAME + PREFS_EXTENSION;
	}

	/// <summary>
	/// Serializes first, so a failure leaves the old files whole; then writes the file and its
	/// backup.
	/// </summary>
	private static void SaveWithBackup(string path, object data)
	{
		byte[] bytes;
		try
		{
			using (MemoryStream ms = new MemoryStream())
			{
				new BinaryFormatter().Serialize(ms, data);
				bytes = ms.ToArray();
			}
		}
		catch (Exception e)
		{
			Debug.LogError("Could not serialize " + path + ": " + e.Message);
			return;
		}

		WriteFile(path, bytes);
		WriteFile(path + BACKUP_EXTENSION, bytes);
	}

	private static void WriteFile(string path, byte[] bytes)
	{
		try
		{
			using (Stream file = File.GetWriteStream(path))
			{
				file.Write(bytes, 0, bytes.Length);
			}
		}
		catch (Exception e)
		{
			Debug.LogError("Could not write " + path + ": " + e.Message);
		}
	}

	/// <summary>
	/// The object of that type in the file, else the one in its backup (which then mends the
	/// file), else null.
	/// </summary>
	private static object LoadWithBackup(string path, Type type)
	{
		object data = ReadFile(path, type);
		if (data != null)
			return data;

		data = ReadFile(path + BACKUP_EXTENSION, type);
		if (data != null)
		{
			Debug.LogWarning(path + " could not be read, its backup is used");
			SaveWithBackup(path, data);
		}
		return data;
	}

	private static object ReadFile(string path, Type type)
	{
		if (!File.Exists(path))
			return null;
		try
		{
			using (Stream file = File.GetReadStream(path))
			{
				BinaryFormatter bf = new BinaryFormatter();
				bf.Binder = new VersionDeserializationBinder();
				object data = bf.Deserialize(file);
				return type.IsInstanceOfType(data) ? data : null;
			}
		}
		catch (Exception e)
		{
			Debug.LogWarning("Could not read " + path + ": " + e.Message);
			return null;
		}
	}

	#endregion
}
