/*
 * Shows a localized discount badge on the child named AMPromoDiscount. Awake loads the badge
 * sprite from the language's localization folder and reads the discount from SparkPromoManager.
 * Start then sets the label font and either writes the amount as a percentage or hides the badge.
 */
using SparkPromo.Bridge;
using TMPro;
using UnityEngine;

public class SparkPromoDiscount : MonoBehaviour {

	[SerializeField]
	private Transform m_PromoDiscount;
	[SerializeField]
	private TextMeshPro m_DiscountLabel;
	[SerializeField]
	private int m_DiscountAmount;	
	[SerializeField]
	private string m_LocalizedDiscountSpritePath = "/Img/discount_blank_nftd_2_local";	

	void Awake() {
		m_PromoDiscount = transform.FindChild("AMPromoDiscount");
		m_DiscountAmount = 0;
		m_LocalizedDiscountSpritePath = Singleton<LangManager>.Instance.LocalizationFolder+m_LocalizedDiscountSpritePath;
		m_PromoDiscount.gameObject.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>(m_LocalizedDiscountSpritePath);
		m_DiscountLabel = m_PromoDiscount.GetComponentInChildren<TextMeshPro>();
		m_DiscountAmount = Singleton<SparkPromoManager>.Instance.DiscountAmount;
	}
	
	void Start () {
		m_DiscountLabel.font = Singleton<LangManager>.Instance.DefaultTMProFont;
		m_DiscountLabel.fontMaterial = Singleton<LangManager>.Instance.DefaultTMProFont.material;
		m_DiscountLabel.fontMaterial.DisableKeyword("UNDERLAY_ON");
		// A zero discount hides the badge; an amount of 25 shows "25%".
		if (m_DiscountAmount != 0)
		{
			m_DiscountLabel.text = m_DiscountAmount.ToString() + "%";
			m_PromoDiscount.gameObject.SetActive(true);
		}
		else
		{
			m_PromoDiscount.gameObject.SetActive(false);
		}
		
	}
	// Update is called once per frame
	void Update () {
		
	}
}
