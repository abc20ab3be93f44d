/*
 * Restore-purchases label that recolours its TextMeshPro on hover and press. It asks
 * SparkPromoManager to restore purchases on mouse down, not on release.
 */
using UnityEngine;
/**
 * Allows player to restore purchases.
 * */
public class PaywallAlreadyPaidButton : MonoBehaviour 
{
	public TMPro.TextMeshPro m_Label;
	private Color32 m_StartingColor;
	public Color32 m_MouseOverColor;
	public Color32 m_PushColor;
	
	public Paywall m_Paywall;
	
	void Awake()
	{		
		// cache
		m_StartingColor = transform.GetComponentInChildren<TMPro.TextMeshPro>().color;
		
		m_Label.text = LangManager.Instance.GetText("paywallAlreadyPaid");
	}
	
	public void OnSortedMouseEnter()
	{
		m_Label.color = m_MouseOverColor;
	}
	
	public void OnSortedMouseExit()
	{
		m_Label.color = m_StartingColor;
	}
	
	public void OnSortedMouseDown()
	{
		m_Label.color = m_PushColor;
		SparkPromoManager.Instance.RestorePurchases();
	}
	
	public void OnSortedMouseUpAsButton()
	{
		m_Label.color = m_MouseOverColor;
	}
}
