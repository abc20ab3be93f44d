/*
 * Holds the game's audio, player-name, tutorial and screen settings and converts them to and from
 * a SerializationInfo for .NET ISerializable serialization. A new instance starts from defaults.
 * It is marked to import matching keys from Unity's PlayerPrefs when CheckWithPlayerPrefs runs,
 * after which it recounts the players and calls SaveManager's SaveLocalPlayerPrefs. An instance
 * rebuilt by the serialization constructor is marked not to import, so CheckWithPlayerPrefs
 * returns at once for it. The names passed to AddValue and GetValue form the stored format and
 * must match between the two methods.
 */
using System;
using System.Runtime.Serialization;
using UnityEngine;

[Serializable()]
public class LocalPlayerPrefs : ISerializable {
  /// <summary>
  /// Ends true only when the parameterless constructor runs on its own, and gates the import in
  /// CheckWithPlayerPrefs.
  /// </summary>
  private bool m_CheckPlayerPrefs;

  public float AmbientVolume { get; set; }

  public float MasterVolume { get; set; }

  public float MusicVolume { get; set; }

  public float SoundVolume { get; set; }

  public float VOVolume { get; set; }

  public bool MuteAmbient { get; set; }

  public bool MuteMusic { get; set; }

  public bool MuteSound { get; set; }

  public bool MuteVO { get; set; }

  /// <summary>
  /// The setter does not keep this in step with the names; CheckWithPlayerPrefs recomputes it as
  /// the number of non-empty PlayerName slots.
  /// </summary>
  public int PlayerCount { get; set; }

  public string CurrentPlayer { get; set; }

  public string PlayerName1 { get; set; }

  public string PlayerName2 { get; set; }

  public string PlayerName3 { get; set; }

  public string PlayerName4 { get; set; }

  public string PlayerName5 { get; set; }

  public bool ProgressBars { get; set; }

  public bool Tutorials { get; set; }

  public bool FullScreen { get; set; }

  /// <summary>
  /// Both screen dimensions start at -1 and stay so unless a stored value replaces them.
  /// </summary>
  public int ScreenHeight { get; set; }

  public int ScreenWidth { get; set; }

  /// <summary>
  /// Sets every property to a default. The volumes come from SaveManager constants, and the five
  /// names and current player start empty with a player count of 0. Tutorials and full screen start
  /// on, progress bars off.
  /// </summary>
  public LocalPlayerPrefs() : base() {
    AmbientVolume = SaveManager.DEFAULT_AMBIENT_VOLUME;
    MasterVolume = SaveManager.DEFAULT_MASTER_VOLUME;
    MusicVolume = SaveManager.DEFAULT_MUSIC_VOLUME;
    SoundVolume = SaveManager.DEFAULT_SOUND_VOLUME;
    VOVolume = SaveManager.DEFAULT_VO_VOLUME;

    MuteAmbient = false;
    MuteMusic = false;
    MuteSound = false;
    MuteVO = false;

    PlayerCount = 0;
    CurrentPlayer = string.Empty;
    PlayerName1 = string.Empty;
    PlayerName2 = string.Empty;
    PlayerName3 = string.Empty;
    PlayerName4 = string.Empty;
    PlayerName5 = string.Empty;

    ProgressBars = false;
    Tutorials = true;

    FullScreen = true;
    ScreenHeight = -1;
    ScreenWidth = -1;

    m_CheckPlayerPrefs = true;
  }
  /// <summary>
  /// Runs the default constructor first, then overwrites every property from info. Each name must
  /// be present, since SerializationInfo.GetValue throws when a name is missing, so a property read
  /// here must also be written in GetObjectData.
  /// </summary>
  public LocalPlayerPrefs(SerializationInfo info, StreamingContext ctxt) : this() {
    //Get the values from info and assign them to the appropriate properties
    AmbientVolume = (float)info.GetValue("AmbientVolume", typeof(float));
    MasterVolume = (float)info.GetValue("MasterVolume", typeof(float));
    MusicVolume = (float)info.GetValue("MusicVolume", typeof(float));
    SoundVolume = (float)info.GetValue("SoundVolume", typeof(float));
    VOVolume = (float)info.GetValue("VOVolume", typeof(float));

    MuteAmbient = (bool)info.GetValue("MuteAmbient", typeof(bool));
    MuteMusic = (bool)info.GetValue("MuteMusic", typeof(bool));
    MuteSound = (bool)info.GetValue("MuteSound", typeof(bool));
    MuteVO = (bool)info.GetValue("MuteVO", typeof(bool));

    PlayerCount = (int)info.GetValue("PlayerCount", typeof(int));
    CurrentPlayer = (string)info.GetValue("CurrentPlayer", typeof(string));
    PlayerName1 = (string)info.GetValue("PlayerName1", typeof(string));
    PlayerName2 = (string)info.GetValue("PlayerName2", typeof(string));
    PlayerName3 = (string)info.GetValue("PlayerName3", typeof(string));
    PlayerName4 = (string)info.GetValue("PlayerName4", typeof(string));
    PlayerName5 = (string)info.GetValue("PlayerName5", typeof(string));

    ProgressBars = (bool)info.GetValue("ProgressBars", typeof(bool));
    Tutorials = (bool)info.GetValue("Tutorials", typeof(bool));

    FullScreen = (bool)info.GetValue("FullScreen", typeof(bool));
    ScreenHeight = (int)info.GetValue("ScreenHeight", typeof(int));
    ScreenWidth = (int)info.GetValue("ScreenWidth", typeof(int));

    // Keeps data loaded from a save from being overwritten by PlayerPrefs, making
    // CheckWithPlayerPrefs a no-op for this instance.
    m_CheckPlayerPrefs = false;
  }

  /// <summary>
  /// Writes each property under the same name the serialization constructor reads it back with;
  /// only the names matter, not the order.
  /// </summary>
  public void GetObjectData(SerializationInfo info, StreamingContext ctxt) {
    //Add values for each property
    info.AddValue("AmbientVolume", AmbientVolume);
    info.AddValue("MasterVolume", MasterVolume);
    info.AddValue("MusicVolume", MusicVolume);
    info.AddValue("SoundVolume", SoundVolume);
    info.AddValue("VOVolume", VOVolume);

    info.AddValue("MuteAmbient", MuteAmbient);
    info.AddValue("MuteMusic", MuteMusic);
    info.AddValue("MuteSound", MuteSound);
    info.AddValue("MuteVO", MuteVO);

    info.AddValue("PlayerCount", PlayerCount);
    info.AddValue("CurrentPlayer", CurrentPlayer);
    info.AddValue("PlayerName1", PlayerName1);
    info.AddValue("PlayerName2", PlayerName2);
    info.AddValue("PlayerName3", PlayerName3);
    info.AddValue("PlayerName4", PlayerName4);
    info.AddValue("PlayerName5", PlayerName5);

    info.AddValue("ProgressBars", ProgressBars);
    info.AddValue("Tutorials", Tutorials);

    info.AddValue("FullScreen", FullScreen);
    info.AddValue("ScreenHeight", ScreenHeight);
    info.AddValue("ScreenWidth", ScreenWidth);
  }

  /// <summary>
  /// Copies each PlayerPrefs key that exists onto its property and leaves the current value where a
  /// key is absent. Integer flags read as true only when stored as 1, so 0 and 2 both give false.
  /// </summary>
  public void CheckWithPlayerPrefs() {
    if (!m_CheckPlayerPrefs) {
      return;
    }

    Debug.Log("Loading from PlayerPrefs to local folder");
    if (PlayerPrefs.HasKey("playerName1")) {
      PlayerName1 = PlayerPrefs.GetString("playerName1");
    }

    if (PlayerPrefs.HasKey("playerName2")) {
      PlayerName2 = PlayerPrefs.GetString("playerName2");
    }

    if (PlayerPrefs.HasKey("playerName3")) {
      PlayerName3 = PlayerPrefs.GetString("playerName3");
    }

    if (PlayerPrefs.HasKey("playerName4")) {
      PlayerName4 = PlayerPrefs.GetString("playerName4");
    }

    if (PlayerPrefs.HasKey("playerName5")) {
      PlayerName5 = PlayerPrefs.GetString("playerName5");
    }

    if (PlayerPrefs.HasKey("currentPlayer")) {
      CurrentPlayer = PlayerPrefs.GetString("currentPlayer");
    }

    if (PlayerPrefs.HasKey("playerCount")) {
      // The recount below overwrites this stored count, so it never survives the method.
      PlayerCount = PlayerPrefs.GetInt("playerCount");
    }

    if (PlayerPrefs.HasKey("muteSound")) {
      MuteSound = (PlayerPrefs.GetInt("muteSound") == 1);
    }

    if (PlayerPrefs.HasKey("muteMusic")) {
      MuteMusic = (PlayerPrefs.GetInt("muteMusic") == 1);
    }

    if (PlayerPrefs.HasKey("muteAmbient")) {
      MuteAmbient = (PlayerPrefs.GetInt("muteAmbient") == 1);
    }

    if (PlayerPrefs.HasKey("masterVolume")) {
      MasterVolume = PlayerPrefs.GetFloat("masterVolume");
    }

    if (PlayerPrefs.HasKey("soundVolume")) {
      SoundVolume = PlayerPrefs.GetFloat("soundVolume");
    }

    if (PlayerPrefs.HasKey("musicVolume")) {
      MusicVolume = PlayerPrefs.GetFloat("musicVolume");
    }

    if (PlayerPrefs.HasKey("ambientVolume")) {
      AmbientVolume = PlayerPrefs.GetFloat("ambientVolume");
    }

    if (PlayerPrefs.HasKey("muteVO")) {
      MuteVO = (PlayerPrefs.GetInt("muteVO") == 1);
    }

    if (PlayerPrefs.HasKey("voVolume")) {
      VOVolume = PlayerPrefs.GetFloat("voVolume");
    }

    if (PlayerPrefs.HasKey("tutorials")) {
      Tutorials = (PlayerPrefs.GetInt("tutorials") == 1);
    }

    if (PlayerPrefs.HasKey("progressbars")) {
      ProgressBars = (PlayerPrefs.GetInt("progressbars") == 1);
    }

    if (PlayerPrefs.HasKey("fullscreen")) {
      FullScreen = (PlayerPrefs.GetInt("fullscreen") == 1);
    }

    if (PlayerPrefs.HasKey("screenWidth")) {
      ScreenWidth = PlayerPrefs.GetInt("screenWidth");
    }

    if (PlayerPrefs.HasKey("screenHeight")) {
      ScreenHeight = PlayerPrefs.GetInt("screenHeight");
    }

    //Update the player number with the new info
    PlayerCount = 0;

    // Counts filled slots wherever they sit: names "A", "", "B", "", "" give 2. A null name would
    // also count, since only the empty string is excluded.
    if (PlayerName1 != string.Empty) {
      PlayerCount++;
    }

    if (PlayerName2 != string.Empty) {
      PlayerCount++;
    }

    if (PlayerName3 != string.Empty) {
      PlayerCount++;
    }

    if (PlayerName4 != string.Empty) {
      PlayerCount++;
    }

    if (PlayerName5 != string.Empty) {
      PlayerCount++;
    }

    // Save it in the file
    SaveManager.Instance.SaveLocalPlayerPrefs();
  }
}
