/*
 * Connects the game to Amazon GameCircle or Google Play Games, chosen by a StoreName element in
 * the gameconfig text resource, and sends achievement progress and leaderboard scores to it
 * through Unity's Social API. Awake reads the store and creates the queues. Start then activates
 * the platform and logs in, and a successful login reports every trophy at LEVEL3 for the current
 * player. Failed achievement reports are queued and retried on a later synchronisation pass.
 * IsProcessingInternalRequest blocks the achievements screen while a login is pending and for ten
 * seconds after one succeeds.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using System.Collections;
using System.Xml.Linq;
using GooglePlayGames;
using System;
using System.Collections.Generic;

public class SocialManager : Singleton<SocialManager> {

  #region Private Parameters

  private string m_GameConfigFilepath;

  #endregion

  #region Public Parameters

  public bool IsGoogle;
  public bool IsAmazon;
  public bool IsProgressive;

  /// <summary>
  /// Ids to report again on the next TrySynchronizeAchievements call.
  /// </summary>
  private Queue<string> m_AchievementsToUnlock;
  /// <summary>
  /// Ids whose report failed; each synchronisation pass moves them into m_AchievementsToUnlock for
  /// the pass after.
  /// </summary>
  private Queue<string> m_AchievementsToCopy;
  public bool IsProcessingInternalRequest;

  #endregion

  #region Unity Functions

  public override void Awake() {
    base.Awake();

    m_GameConfigFilepath = "gameconfig";

    LoadStoreID();

    m_AchievementsToUnlock = new Queue<string>();
    m_AchievementsToCopy = new Queue<string>();
  }


  /// <summary>
  /// Leaves both flags false when the resource, its XML or the StoreName element is absent. A store
  /// name other than "amazon" or "google" changes neither flag.
  /// </summary>
  private void LoadStoreID() {
    // Read the data
    TextAsset gameConfig = null;
    XDocument xmlDocument = null;
    gameConfig = Resources.Load(m_GameConfigFilepath) as TextAsset; // Text file
    if (gameConfig != null) {
      xmlDocument = XDocument.Parse(gameConfig.text);
    }

    if (xmlDocument == null || xmlDocument.Root.Element("StoreName") == null) {
      IsAmazon = false;
      IsGoogle = false;
    } else {
      string storeName = xmlDocument.Root.Element("StoreName").Value;
      if (storeName == "amazon") {
        IsAmazon = true;
      } else if (storeName == "google") {
        IsGoogle = true;
      }
    }
  }

  private void Start() {
    if (IsAmazon) {
      Social.Active = GameCircleSocial.Instance;

      LogIn(delegate() {
        TrySynchronizeAllAchievements();
      });
    } else if (IsGoogle) {
      //Activate Google Play Services
      PlayGamesPlatform.Activate();

      LogIn(delegate() {
        TrySynchronizeAllAchievements();
      });
    }
  }

  /// <summary>
  /// Sets the busy flag before authenticating. On success StopProcessing clears it ten seconds
  /// later and the callback runs; on failure it is cleared at once and the callback is dropped.
  /// </summary>
  public void LogIn(Action callback = null) {
    IsProcessingInternalRequest = true;
    Social.localUser.Authenticate((bool success) => {
      if(success) {
        Debug.Log("Authentication successful");

        string userInfo = "Username: " + Social.localUser.userName +
          "\nUser ID: " + Social.localUser.id +
          "\nIsUnderage: " + Social.localUser.underage;

        // Give it more time to process
        Debug.Log(userInfo);
        this.Invoke("StopProcessing", 10.0f);

        if(callback != null) {
          callback();
        }
      }
      else {
        IsProcessingInternalRequest = false;
        Debug.Log("Authentication failed");
      }
    });
  }

  private void StopProcessing() {
    IsProcessingInternalRequest = false;
  }

  public void ProcessAuthentication(bool success) {
    IsProcessingInternalRequest = false;

    if(success) {
      Debug.Log("Authenticated, checking achievements");
    } else {
      Debug.Log("Failed to authenticate");
    }
  }

  /// <summary>
  /// Maps the internal trophy id to the store's own id through BalanceManager, but a failed report
  /// queues the internal id. With withSynchro true it also runs a synchronisation pass.
  /// </summary>
  public void ReportAchievement(string id, double progress, bool withSynchro = true) {
    if (IsAmazon) {
      Social.ReportProgress(Singleton<BalanceManager>.Instance.GetTrophyByRealId(id).GameCircleId, progress, 
        (bool success) => {
          PostReportAchievements(success, id);
        });
    } else if (IsGoogle) {
      Social.ReportProgress(Singleton<BalanceManager>.Instance.GetTrophyByRealId(id).GoogleId, progress, 
        (bool success) => {
          PostReportAchievements(success, id);
        });
    }

    if (withSynchro) {
      TrySynchronizeAchievements();
    }
  }

  public void PostReportAchievements(bool reportSuccesfull, string id) {
    if (!reportSuccesfull) {
      m_AchievementsToCopy.Enqueue(id);
    }
  }

  /// <summary>
  /// Reports each queued id at 100 with withSynchro false, so this loop never re-enters itself. Ids
  /// in the copy queue when the second loop runs move over for the next pass and are not retried
  /// now.
  /// </summary>
  public void TrySynchronizeAchievements() {
    while (m_AchievementsToUnlock.Count > 0) {
      string id = m_AchievementsToUnlock.Dequeue();
      ReportAchievement(id, 100.0f, false);
    }

    m_AchievementsToUnlock.Clear();

    while (m_AchievementsToCopy.Count > 0) {
      string id = m_AchievementsToCopy.Dequeue();

      m_AchievementsToUnlock.Enqueue(id);
    }
  }

  /// <summary>
  /// Does nothing without a current player; a null name and an empty name both count as none.
  /// </summary>
  public void TrySynchronizeAllAchievements() {
    if (Singleton<SaveManager>.Instance.CurrentPlayer != null && 
      Singleton<SaveManager>.Instance.CurrentPlayer != string.Empty) {

      foreach (string trophyId in Singleton<SaveManager>.Instance.ProfileData.TrophyBase.Keys) {
        if (Singleton<SaveManager>.Instance.ProfileData.GetTrophyLevel(trophyId) == TrophyKind.LEVEL3) {
          ReportAchievement(trophyId, 100.0f, true);
        }
      }
    }
  }

  public void ReportLeaderboard(string levelID, int score) {
    if (IsAmazon) {
      Social.ReportScore(score, Singleton<LevelManager>.Instance.getLevelData(levelID).AmazonLeaderbordId, SuccessCheckReportLeaderboard);
    } else if (IsGoogle) {
      Social.ReportScore(score, Singleton<LevelManager>.Instance.getLevelData(levelID).GoogleLeaderbordId, SuccessCheckReportLeaderboard);
    }
  }

  void SuccessCheckReportLeaderboard(bool result) {
    if (result) {
      Debug.Log("Score reported successfully!");
    } else {
      Debug.Log("Score failed to report!");
    }
  }

  /// <summary>
  /// Returns true only when the callback ran at once. For an unauthenticated user it starts LogIn
  /// with the callback and returns false, though the callback may still run later.
  /// </summary>
  public bool CheckLogin(Action callback) {
    if (Social.localUser != null && Social.localUser.authenticated) {

      callback();

      return true;
    } else if (Social.localUser == null) {
      Debug.Log("User is null");

      return false;
    } else if (!Social.localUser.authenticated) {
      LogIn(callback);

      return false;
    }

    return false;
  }

  /// <summary>
  /// Ignored while a login is pending, so a tap at that time has no effect.
  /// </summary>
  public void ShowAchievementUI() {
    if (!IsProcessingInternalRequest) {
      CheckLogin(() => {
        TrySynchronizeAchievements();
        Social.ShowAchievementsUI();
      });
    }
  }

  public void ShowLeaderbordUI() {
    CheckLogin(() => {
      Social.ShowLeaderboardUI();
    });
  }

  #endregion
}
