using System.Collections.Generic;
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using PortableIO;
using UnityEngine;
using File = PortableIO.File;
/// <summary>
/// GameStateManager is responsible for saving and loading game state between sessions.
/// It can load and save state only by agents that implement IState interface.
/// </summary>
public class GameStateManager : Singleton<GameStateManager>
{
    /// <summary>
    /// Snapshot handed to the most recent background write; replaced on every Save.
    /// </summary>
    private GameStateSave m_GameStateSave;
    /// <summary>
    /// At most one write runs at a time, because Save and LoadInternal both join this thread before
    /// going on.
    /// </summary>
    private Thread m_GameStateSaveThread;
    private bool m_InitLevel;
    private bool m_SaveNextFrame;
    private List<StateBehaviour> m_States;
    private bool m_WasLoaded;

    #region Properties

    public bool WasLoaded
    {
        get { return m_WasLoaded; }
    }


    public string CurrentPlayer
    {
        get { return SaveManager.Instance.LocalPlayerPrefs.CurrentPlayer; }
    }


    public string PlayerPrefsKey(string playerName)
    {
        return playerName + "State";
    }


    public string PlayerFilePath(string playerName)
    {
        return "States/" + playerName + ".state";
    }


    public bool PlayerStateExist(string playerName)
    {
        // A state counts as existing only when both the file and the prefs level name are present;
        // either one alone is ignored.
        return File.Exists(PlayerFilePath(playerName)) && !string.IsNullOrEmpty(PlayerLevelName(playerName));
    }


    public string PlayerLevelName(string playerName)
    {
        return PlayerPrefs.GetString(PlayerPrefsKey(playerName), null);
    }

    #endregion

    #region Methods

    public void AddState(StateBehaviour state)
    {
        // Init list
        if (m_States == null)
            m_States = new List<StateBehaviour>();

        // Check existance of null references.
        for (int i = m_States.Count - 1; i >= 0; i--)
        {
            // Null entries are pruned on every add, so the list does not keep growing with dead
            // references.
            if (m_States[i] == null)
                m_States.RemoveAt(i);
        }

        // Check if state exists.
        if (m_States.Contains(state))
            return;

        // Add state.
        m_States.Add(state);
    }


    /// <summary>
    /// Collects every state on the calling thread, then writes the container on a background
    /// thread. Does nothing outside gameplay scenes.
    /// </summary>
    public void Save()
    {
        if (!HasGameplay())
            return;

        // Create container for every agent
        var container = new GameState();

        if (m_States != null)
        {
            foreach (StateBehaviour state in m_States)
            {
                // Check reference
                if (state == null)
                    continue;

                // States without an id are left out, since load could not match them back.
                if (string.IsNullOrEmpty(state.UniqueID))
                    continue;

                // Save to external container
                var ctx = new StateContext();
                state.Save(ctx);
                // If two states share an id, the later one overwrites the earlier context.
                container[state.UniqueID] = ctx;
            }
        }

        // Save for next Load
        if (m_GameStateSaveThread != null)
            m_GameStateSaveThread.Join();

        // Reached only after the previous write has been joined, so two threads never write the
        // file at once.
        m_GameStateSave = new GameStateSave(container);
        m_GameStateSaveThread = new Thread(m_GameStateSave.Save);
        m_GameStateSaveThread.Start();
    }


    public void Load()
    {
        // Sets the flags and loads the level only; restoring happens after the scene has loaded.
        if (!PlayerStateExist(CurrentPlayer))
            return;

        m_InitLevel = true;
        m_WasLoaded = true;

        LoadingMenu.LoadLevel(PlayerLevelName(CurrentPlayer), string.Empty);
    }


    /// <summary>
    /// Expects AddState to have filled m_States before this runs. Joins a pending write first so it
    /// reads a finished file.
    /// </summary>
    public void LoadInternal()
    {
        GameState container = null;
        Stream file = null;

        // Check save location
        if (!File.Exists(PlayerFilePath(CurrentPlayer)))
            return;

        // Check thread
        if (m_GameStateSaveThread != null)
            m_GameStateSaveThread.Join();

        // Deserialization from file to object.
        file = File.GetReadStream(PlayerFilePath(CurrentPlayer));
        try
        {
            var bf = new BinaryFormatter();
            bf.Binder = new VersionDeserializationBinder();
            container = (GameState)bf.Deserialize(file);
        }
        finally
        {
            // The stream is closed even when deserialization throws; the exception still
            // propagates, skipping both passes and the delete.
            file.Close();
        }

        // Assume reset state if no state context was found.
        for (int i = 0; i < m_States.Count; i++)
        {
            var key = m_States[i].UniqueID;
            if (string.IsNullOrEmpty(key))
                continue;

            if (!container.ContainsKey(key))
                m_States[i].StateContextNotFound();
            else
                m_States[i].Load(container[key]);
        }

        // Post load
        for (int i = 0; i < m_States.Count; i++)
        {
            var key = m_States[i].UniqueID;
            if (string.IsNullOrEmpty(key))
                continue;

            if (!container.ContainsKey(key))
                continue;

            m_States[i].Postload();
        }

        // The save is consumed once it has been applied; a load that throws leaves the file in
        // place.
        Delete();
    }


    private void Update() { }


    public void StartSaving() { }


    public void StopSaving()
    {
        // Stop autosave.
        CancelInvoke("StartSaving");
    }


    private void OnLevelWasLoaded(int level)
    {
        // True only for the scene load that Load started; any other scene load clears it.
        m_WasLoaded = m_InitLevel;

        // Ignore init on other scenes and after start ActivityMenu (there is no controlled init antities).
        if (GameWorld.Instance == null)
            return;

        // Ignore init on other scenes.
        if (!m_InitLevel)
            return;

        // Init entities
        m_InitLevel = false;
        var go = new GameObject();
        go.AddComponent<GameStateInitializer>();
    }


    public void Delete()
    {
        Delete(CurrentPlayer);
    }


    public void Delete(string name)
    {
        // Deletes only when both file and prefs key exist; a file without its prefs key is left on
        // disk.
        if (PlayerStateExist(name))
        {
            if (File.Exists(PlayerFilePath(name)))
                File.Delete(PlayerFilePath(name));

            PlayerPrefs.DeleteKey(PlayerPrefsKey(name));
            PlayerPrefs.Save();
        }
    }


    #region Invoke

    public void OnMemoryWarning(string param)
    {
        Save();
    }


    private void OnApplicationPause(bool pauseStatus)
    {
        // Saves when the app is paused, not when it resumes.
        if (pauseStatus)
        {
            // Save on both Android and iOS.
            Save();
        }
    }


    protected override void OnApplicationQuit()
    {
        Save();
        base.OnApplicationQuit();
    }

    #endregion

    #endregion

    #region Helpers

    private bool HasGameplay()
    {
        // Has gameplay is false when scene is 'Development(0)'.
        int level = 0;
        // Drops the first character and needs the rest to parse as an int, e.g. "L12" gives "12",
        // so true; "Development" gives false.
        string sceneName = Application.loadedLevelName.Remove(0, 1);
        return int.TryParse(sceneName, out level);
    }

    #endregion
}


/// <summary>
/// Store data per Agent.
/// </summary>
[Serializable]
public class StateContext : Dictionary<string, object>, System.Runtime.Serialization.ISerializable
{
    /* Default Constructor */
    public StateContext() { }


    /* Custom Constructor */
    public StateContext(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext ctx)
    {
        // An exception stops the restore but keeps the entries read so far.
        try
        {
            var enumerator = info.GetEnumerator();

            while (enumerator.MoveNext())
            {
                var item = enumerator.Current;
                this[item.Name] = item.Value;
            }
        }
        catch (Exception) { }
    }


    /* Custom GetObjectData */
    public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext ctx)
    {
        // Each value is written under its own key, so every value must be serializable by the
        // formatter.
        foreach (var item in this)
            info.AddValue(item.Key, item.Value);
    }
}


/// <summary>
/// Container for per Agent context.
/// </summary>
[Serializable]
public class GameState : Dictionary<string, StateContext>, System.Runtime.Serialization.ISerializable
{
    /* Default Constructor */
    public GameState() { }

    /* Custom Constructor */
    public GameState(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext ctx)
    {
        var enumerator = info.GetEnumerator();

        while (enumerator.MoveNext())
        {
            // A context that fails to restore is skipped; the agents after it still get theirs.
            try
            {
                var item = enumerator.Current;
                this[item.Name] = (StateContext)info.GetValue(item.Name, typeof(StateContext));
            }
            catch (Exception) { }
        }
    }


    /* Custom GetObjectData */
    public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext ctx)
    {
        foreach (var item in this)
            info.AddValue(item.Key, item.Value, typeof(StateContext));
    }
}
