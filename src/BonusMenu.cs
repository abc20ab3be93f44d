using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Bonus buttons of a level. Each child with a GuiBehavior named "bonus&lt;Name&gt;" is one bonus,
/// offered when the level's UnlockedBonuses (space-separated names) lists it, and usable once:
/// AddOneRes (one more of each gained resource), DoubleCoins, TimeHalt (the clock stops for a
/// while), AddOneWorker, HalfPrice and FixAll (every object is finished at once).
/// </summary>
public class BonusMenu : MonoBehaviour
{
	public static bool AddOneRes = false;
	public static bool DoubleCoins = false;
	public static bool TimeHalt = false;
	public static bool AddOneWorker = false;

	public static BonusMenu Instance = null;

	// How long TimeHalt stops the clock, in game seconds.
	public float m_TimeHaltSeconds = 15f;

	private Dictionary<string, GuiBehavior> m_Buttons = new Dictionary<string, GuiBehavior>(StringComparer.OrdinalIgnoreCase);
	private List<string> m_Used = new List<string>();
	private bool m_Enabled = true;

	void Awake()
	{
		Instance = this;
		// Bonuses last one level.
		TurnOffAllBonuses();
	}

	void Start()
	{
		string unlocked = string.Empty;
		LevelManager.LevelData level = Singleton<LevelManager>.Instance.CurrentLevel;
		if (level != null && level.UnlockedBonuses != null)
		{
			unlocked = " " + level.UnlockedBonuses.ToLowerInvariant() + " ";
		}

		foreach (GuiBehavior button in GetComponentsInChildren<GuiBehavior>(true))
		{
			if (!button.name.StartsWith("bonus", StringComparison.OrdinalIgnoreCase) || button.name.Length <= "bonus".Length)
			{
				continue;
			}

			string bonus = button.name.Substring("bonus".Length);
			if (!unlocked.Contains(" " + bonus.ToLowerInvariant() + " "))
			{
				button.gameObject.SetActive(false);
				continue;
			}

			m_Buttons[bonus] = button;
			button.OnMouseClick = delegate(GuiBehavior sender)
			{
				UseBonus(bonus);
			};
		}

		EnableComponents(m_Enabled);
	}

	void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	/// <summary>
	/// Turns the bonus buttons' input on or off (off while a menu is open).
	/// </summary>
	public void EnableComponents(bool isTrue)
	{
		m_Enabled = isTrue;
		foreach (KeyValuePair<string, GuiBehavior> button in m_Buttons)
		{
			if (button.Value == null)
			{
				continue;
			}

			bool usable = isTrue && !m_Used.Contains(button.Key);
			button.Value.Clickable = usable;
			foreach (Collider2D col in button.Value.GetComponentsInChildren<Collider2D>(true))
			{
				col.enabled = usable;
			}
		}
	}

	public void TurnOffAllBonuses()
	{
		AddOneRes = false;
		DoubleCoins = false;
		TimeHalt = false;
		AddOneWorker = false;
	}

	private void UseBonus(string bonus)
	{
		if (!m_Enabled || m_Used.Contains(bonus))
		{
			return;
		}

		m_Used.Add(bonus);
		EventManager em = Singleton<EventManager>.Instance;

		switch (bonus.ToLowerInvariant())
		{
			case "addoneres":
				AddOneRes = true;
				break;
			case "doublecoins":
				DoubleCoins = true;
				break;
			case "timehalt":
				StartCoroutine(HaltTime());
				break;
			case "addoneworker":
				AddOneWorker = true;
				em.Trigger(GameEvent.BonusAddOneWorker, null);
				break;
			case "halfprice":
				em.Trigger(GameEvent.BonusHalfPrice, null);
				break;
			case "fixall":
				foreach (ObjectBase obj in (ObjectBase[])FindObjectsOfType(typeof(ObjectBase)))
				{
					obj.OnFixAllButtonPressed();
				}
				break;
		}

		EnableComponents(m_Enabled);
	}

	private IEnumerator HaltTime()
	{
		TimeHalt = true;
		yield return new WaitForSeconds(m_TimeHaltSeconds);
		TimeHalt = false;
	}
}
