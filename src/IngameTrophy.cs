using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Trophy notice of a level: when a trophy of the profile reaches a higher tier during play, its
/// name (the lang text of the trophy id) is shown for a few seconds; several raised at once are shown
/// one after another.
/// </summary>
public class IngameTrophy : MonoBehaviour
{
	public float m_ShowSeconds = 3f;

	// The profile's trophies are compared twice a second.
	private const float CHECK_INTERVAL = 0.5f;

	private Dictionary<string, int> m_KnownTiers;
	private Queue<string> m_ToShow = new Queue<string>();
	private TMPro.TextMeshPro m_Label;
	private float m_HideAt = -1f;
	private float m_NextCheck = 0f;

	void Start()
	{
		m_Label = GetComponentInChildren<TMPro.TextMeshPro>();
		m_KnownTiers = ReadTiers();
		ShowComponents(false);
	}

	void Update()
	{
		if (m_HideAt >= 0f && Time.unscaledTime >= m_HideAt)
		{
			m_HideAt = -1f;
			ShowComponents(false);
		}

		if (m_HideAt < 0f && m_ToShow.Count > 0)
		{
			ShowTrophy(m_ToShow.Dequeue());
		}

		if (Time.unscaledTime < m_NextCheck)
		{
			return;
		}

		m_NextCheck = Time.unscaledTime + CHECK_INTERVAL;

		Dictionary<string, int> tiers = ReadTiers();
		foreach (KeyValuePair<string, int> trophy in tiers)
		{
			int known;
			if (!m_KnownTiers.TryGetValue(trophy.Key, out known) || trophy.Value > known)
			{
				m_ToShow.Enqueue(trophy.Key);
			}
		}

		m_KnownTiers = tiers;
	}

	private void ShowTrophy(string trophyId)
	{
		if (m_Label != null)
		{
			string name = Singleton<LangManager>.Instance.GetTextOrNull(trophyId);
			m_Label.text = string.IsNullOrEmpty(name) ? trophyId : name;
		}

		ShowComponents(true);
		m_HideAt = Time.unscaledTime + m_ShowSeconds;
	}

	private Dictionary<string, int> ReadTiers()
	{
		Dictionary<string, int> tiers = new Dictionary<string, int>();
		SaveData data = Singleton<SaveManager>.Instance.ProfileData;
		if (data != null && data.TrophyBase != null)
		{
			foreach (KeyValuePair<string, int> trophy in data.TrophyBase)
			{
				tiers[trophy.Key] = trophy.Value;
			}
		}

		return tiers;
	}

	private void ShowComponents(bool show)
	{
		Utils.SetVisibleRecursively(gameObject, show);
	}
}
