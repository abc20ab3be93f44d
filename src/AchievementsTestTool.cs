/*
 * Debug panel that labels each child Button with a trophy ID, in the order BalanceManager's trophy
 * collection yields them. Clicking a button unlocks that trophy in the profile at LEVEL3 and
 * reports it to SocialManager with 100.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using System.Collections.Generic;

public class AchievementsTestTool : MonoBehaviour {

	// Use this for initialization
	void Start () {
		int i = 0;
		Button[] buttons = transform.GetComponentsInChildren<Button>();
		List<BalanceManager.TrophyData> trophies = Singleton<BalanceManager>.Instance.Trophy.Values.ToList();

		foreach(BalanceManager.TrophyData data in Singleton<BalanceManager>.Instance.Trophy.Values) {
			// Buttons are matched to trophies by position, so there must be at least as many child
			// buttons as trophies.
			buttons[i].GetComponentInChildren<Text>().text = data.TrophyRealID;

			string id = data.TrophyRealID;
			buttons[i].onClick.AddListener(()=>{UnlockTrophy(id); Debug.Log(id);});
			i ++;
		}
	}

	public void UnlockTrophy(string id) {
		Singleton<SaveManager>.Instance.ProfileData.UnlockTrophy(id, TrophyKind.LEVEL3);
		Singleton<SocialManager>.Instance.ReportAchievement(id, 100, true);
	}
}
