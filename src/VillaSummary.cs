/*
 * Shows the player's villa money. Awake stores the profile's villa money and finds the TextMeshPro
 * on the child named villaPlayerMoney. Setting Cash rewrites that text, so Cash needs Awake to
 * have run first.
 */
using UnityEngine;
using SparkLinq;
using TMPro;

public class VillaSummary : MonoBehaviour
{
	string m_VillaCashTemplate;

	TextMeshPro m_CashTextMesh;

	int m_Cash;

	public int Cash
	{
		get { return m_Cash; }
		set { m_Cash = value; m_CashTextMesh.text = m_Cash.ToString(); }
	}

	/// <summary>
	/// Toggles both the money text and this object's own renderer together.
	/// </summary>
	public void show(bool isTrue)
    {
        m_CashTextMesh.renderer.enabled = isTrue;
        this.renderer.enabled = isTrue;
    }

	void Awake ()
	{
		var lang = Singleton<LangManager>.Instance;
		var profile = Singleton<SaveManager>.Instance.ProfileData;
		this.m_Cash = profile.VillaMoneyAmount;
		m_VillaCashTemplate = lang.GetText("villaCash");
		foreach (Transform child in transform)
		{
			switch (child.name)
			{
			case "villaPlayerMoney":
				m_CashTextMesh = child.GetComponent<TextMeshPro>();
				m_CashTextMesh.text = Cash.ToString();
				break;
			}
		}

	}
}
