/*
 * Builds the paywall screen and handles its input. Awake fills localized texts and the logo by
 * child name and wires the unlock and exit buttons. Start swaps the scene's splash sprite and
 * applies localized fonts. Unlock calls SparkPromoManager.Purchase. Exit, reached from its button
 * or the Escape key, takes one of three paths depending on SparkPromoManager flags. OnGUI draws an
 * IMGUI test store panel whenever the manager's mock store flag is on.
 */
using UnityEngine;
using System.Collections.Generic;
using TMPro;

public class Paywall : MonoBehaviour
{		
	/// <summary>
	/// Set in Awake with no check, so with several instances the last one to wake is the one
	/// returned.
	/// </summary>
	public static Paywall Instance = null;
	
	public Vector2 m_LabelPosition;
	public float m_LabelVerticalOffset = 0;
	public GameObject m_LabelPrefab;
	
	public float m_LumiaOffset = 0;
	private Vector2 m_ExitButtonDefaultRspOffset;
	
	public GameObject m_LoadingIndicator;
	private ScreenOrientation m_LastScreenOrientation;
	private Transform m_ExitButton;
	private bool m_Shown = false;
	
	private MessageMenu m_MessageMenu = null;
	
	public bool Shown
	{
		get { return m_Shown; }
	}
	
	public static bool QuitAfterClick = false;
	
	private TextMeshPro m_Text = null;
	/// <summary>
	/// Awake prefixes this with LocalizationFolder and appends "_small" when the screen is at most
	/// 480 pixels high; the result is then loaded from Resources for the logo child.
	/// </summary>
	private string m_LogoPath = "/Img/EX_logo_local";
	
	private GuiBehavior m_GuiUnlockBeh;
	
	private List<TextMeshPro> m_Texts = new List<TextMeshPro>();		
	
	private static Dictionary<string, int> mr;
	
	private static Dictionary<string, int> ms;
	
	void Awake()
	{
		Instance = this;
		LangManager LangM = LangManager.Instance;
		
		m_LogoPath = LangM.LocalizationFolder + m_LogoPath;
		
		// if the game is played on small resolution use the small image
		if(Screen.height <= 480) 
		{
			m_LogoPath += "_small";
		}

		
		// setup rest of the GUI
		foreach(Transform child in transform)
		{
			// Children are matched by exact name; any child whose name is not listed here is left
			// untouched.
			switch(child.name)
			{
				case "unlockNow":
				{
					// Every grandchild that has a TextMeshPro receives the same unlock text;
					// others are skipped.
					foreach(Transform grandChild in child.transform)
					{
						TextMeshPro text = grandChild.GetComponent<TextMeshPro>();
						if(text != null)
							text.text = LangM.GetTextWithNewLines("paywallUnlock");
					}
					m_GuiUnlockBeh = child.GetComponent<GuiBehavior>();
					child.GetComponent<GuiBehavior>().OnMouseClick = (GuiBehavior gui) => { UnlockNow(); };
				}
				break;
				// setup logo
				case "logo":
				{
					// Relies on m_LogoPath already holding its localized prefix and size suffix
					// from the code above.
					child.GetComponent<SpriteRenderer>().sprite = Resources.Load <Sprite>(m_LogoPath);
				}
				break;
				
				case "descriptionGallery":
				{
					foreach(Transform galleryChild in child.transform)
					{
						switch(galleryChild.name)
						{
							case "label1":
							{
								galleryChild.GetComponent<TextMeshPro>().text = LangM.GetTextWithNewLines("paywallText1");
							}
							break;
							
							case "label2":
							{
								galleryChild.GetComponent<TextMeshPro>().text = LangM.GetTextWithNewLines("paywallText2");
							}
							break;
							
							case "label3":
							{
								galleryChild.GetComponent<TextMeshPro>().text = LangM.GetTextWithNewLines("paywallText3");
							}
							break;
							
							case "label4":
							{
								galleryChild.GetComponent<TextMeshPro>().text = LangM.GetTextWithNewLines("paywallText4");
							}
							break;
						}
					}
				}
				break;
				
				// Exit GUI
				case "exit":
				{
					child.GetComponent<GuiBehavior>().OnMouseClick = (GuiBehavior gui) => { Exit(); };
					m_ExitButton = child;
					// The default offset is saved so LumiaGUICorrection can put the exit button
					// back after shifting it.
					m_ExitButtonDefaultRspOffset = child.GetComponent<GuiResponsive>().Offset;
				}
				break;
				
				// LoadingIndicator GUI
				case "LoadingIndicator":
				{
					m_LoadingIndicator = child.gameObject;
				}
				break;
			}
		}
	}
	
	void Start()
	{
		// Looked up by name across the whole scene, not among this object's children, and expected
		// to be a SpriteRenderer.
		Renderer renderer = GameObject.Find("Logo").renderer;
		(renderer as SpriteRenderer).sprite =
			Resources.Load<Sprite>(LangManager.Instance.LocalizationFolder + "/Img/EX_splash_local");

		LangManager.Instance.SetLocalizedTMProFonts();
	}
	
	void Update()
	{			
		// Escape takes the same path as the exit button.
		if(Input.GetKeyUp(KeyCode.Escape)) {
			Exit();
		}
	}
	
	/// <summary>
	/// Only the two landscape orientations change the offset. Example: default (2, 1) and
	/// m_LumiaOffset 0.5 give (1.5, 1) in LandscapeLeft, and LandscapeRight restores (2, 1). Needs
	/// Awake to have found the exit child.
	/// </summary>
	public void LumiaGUICorrection()
	{		
		if(Screen.orientation == ScreenOrientation.LandscapeLeft)
		{
			m_ExitButton.GetComponent<GuiResponsive>().Offset = 
				new Vector2(m_ExitButtonDefaultRspOffset.x - m_LumiaOffset, m_ExitButtonDefaultRspOffset.y);
		}
		else if(Screen.orientation == ScreenOrientation.LandscapeRight)
		{
			m_ExitButton.GetComponent<GuiResponsive>().Offset = 
				new Vector2(m_ExitButtonDefaultRspOffset.x, m_ExitButtonDefaultRspOffset.y);
		}
	}
	
	public void ShowLoading()
	{
		m_LoadingIndicator.GetComponent<PaywallLoadingIndicator>().Show();	
	}
	
	public void HideLoading()
	{
		m_LoadingIndicator.GetComponent<PaywallLoadingIndicator>().Hide();
	}
	
	private void UnlockNow()
	{	
		SparkPromoManager.Instance.Purchase();
	}
	
	private void Exit()
	{
		// When the paywall was opened from the game, both flags are cleared. This object's own
		// BoxCollider2D is enabled, the unlock, already-paid and exit colliders are disabled, and
		// more games are shown.
		if(SparkPromoManager.Instance.PaywallRequestFromGame) 
		{
			SparkPromoManager.Instance.PaywallRequestFromGame = false;
			SparkPromoManager.Instance.FirstTimePaywall = false;

			GetComponent<BoxCollider2D>().enabled = true;
			m_GuiUnlockBeh.collider2D.enabled = false;
			GetComponentInChildren<PaywallAlreadyPaidButton>().collider2D.enabled = false;
			m_ExitButton.collider2D.enabled = false;

			SparkPromoManager.Instance.ShowMoreGames();
		}
		else if(SparkPromoManager.Instance.IsActiveUI) 
		{
			// With the promo UI active, the camera helper closes it; failing both checks, the main
			// menu scene is loaded.
			Camera.main.GetComponent<SparkPromoCameraHelper>().Close();
		}
		else 
		{
			Application.LoadLevel("mainMenu");
		}
	}
	
	private void Hide()
	{
		gameObject.SetActive(false);
		HideLoading();
		m_Shown = false;
	}
	
	public void Show()
	{
		gameObject.SetActive(true);
		m_Shown = true;
	}
	
	/// <summary>
	/// Places a new label from m_LabelPrefab below all labels already added. Each existing label
	/// lowers it by extents.y * (1 + lineSpacing) + m_LabelVerticalOffset. Example: two labels with
	/// extents.y 0.5, lineSpacing 0 and offset 0.1 put the new one 1.2 below m_LabelPosition.
	/// </summary>
	private void AddText(string text)
	{
		// Find total offset
		Vector2 totalOffset = new Vector2(0, 0);
		
		foreach(TextMeshPro tmpro in m_Texts)
		{
			totalOffset.y -= (tmpro.renderer.bounds.extents.y + (tmpro.renderer.bounds.extents.y * tmpro.lineSpacing)) + m_LabelVerticalOffset;
		}
		
		GameObject newLabel = 
			Instantiate(m_LabelPrefab, new Vector2(m_LabelPosition.x + totalOffset.x, m_LabelPosition.y + totalOffset.y), Quaternion.identity) as GameObject;
		
		// there can be more than one, just set them all
		TextMeshPro[] tmpros = newLabel.GetComponentsInChildren<TextMeshPro>();
		
		foreach(TextMeshPro tmpro in tmpros)
		{
			tmpro.text = text;
		}
		
		// Only the first TextMeshPro is recorded, so its bounds alone set the spacing for later
		// labels; the prefab must contain at least one.
		m_Texts.Add(tmpros[0]);
	}

	void OnGUI()
	{
		// The test store panel is drawn only while the mock store flag is set; the Back button
		// clears that flag, which hides the panel from the next GUI pass.
		if (SparkPromoManager.Instance.m_ShowMockStore)
		{
			// buttons
			int bX = 10; // box x coord
			int bY = 10; // box y coord
			int bW = 140; // box width
			int bH = Input.mousePresent ? 40 : 80; // box height
			
			int vS = 10; // vertical space
			int hS = bW + vS; // horizontal space
			
			int m = 0; // margin
			int lW = 140; // label width
			// Row height is the label skin's line height plus vertical margins, rounded to the
			// nearest int.
			int lH = (int)(GUI.skin.label.lineHeight + GUI.skin.label.margin.vertical + 0.5f);
			
			// compatibility
			int cm = lW + m;
			int cv = lH + m;
			
			if(GUI.Button(new Rect(bX, bY, bW, bH), "Back"))
			{
				SparkPromoManager.Instance.m_ShowMockStore = false;
			}
			
			// status
			Rect rBox = new Rect();
			// With bW 140 and vS 10 the box is 460 wide: three buttons, two gaps and 10 of padding
			// on each side.
			rBox.width = bW * 3 + vS * 2 + vS * 2; // 3 buttons and space between
			rBox.height = bH + vS;
			
			Rect rStat = new Rect();
			rStat.width = rBox.width - vS * 2;
			rStat.height = lH + vS * 2;
			rStat.x = vS;
			rStat.y = rBox.height + vS;
			
			Rect rInfo = new Rect();
			rInfo.width = rBox.width - vS * 2;
			rInfo.height = lH * 8 + m * 7 + vS * 2;
			rInfo.x = vS;
			rInfo.y = rStat.yMax + vS;
			
			// Height is recomputed to end one gap below the info box, which holds eight rows plus
			// padding.
			rBox.height = rInfo.yMax + vS;
			
			// center rBox
			rBox.x = (Screen.width  - rBox.width)  / 2;
			rBox.y = (Screen.height - rBox.height) / 2;
			
			// zoom
			float fZ = Screen.height / (rBox.height + vS * 6);
			
			// Scales the whole panel about the box centre so that the box height plus 60 pixels
			// fills the screen; e.g. a 300-pixel box on a 720-pixel screen gives fZ = 2.
			Vector3 vI = new Vector3((rBox.xMax + rBox.xMin) * 0.5f, (rBox.yMax + rBox.yMin) * 0.5f);
			GUI.matrix = Matrix4x4.TRS(vI, Quaternion.identity, Vector3.one)
				* Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(fZ, fZ, 1))
				* Matrix4x4.TRS(-vI, Quaternion.identity, Vector3.one);
			
			if(SparkPromoManager.Instance.HasProductID && SparkPromoManager.Instance.HasStore)
			{
				// group and box buttons and info
				GUI.BeginGroup(rBox, string.Empty, "box");
				
				bX = vS;
				bY = vS;
				
				// The three request buttons are greyed out while a request is pending and
				// re-enabled right after them.
				if(SparkPromoManager.Instance.HasRequest)
					GUI.enabled = false;
				
				if(GUI.Button(new Rect(bX, bY, bW, bH), "Purchase\n" + SparkPromoManager.Instance.ProductID))
				{
					SparkPromoManager.Instance.Purchase();
				}
				
				if(GUI.Button(new Rect(bX + hS, bY, bW, bH), "Restore"))
				{
					SparkPromoManager.Instance.RestorePurchases();
				}
				
				if(GUI.Button(new Rect(bX + hS * 2, bY, bW, bH), "Get Product Details"))
				{
					SparkPromoManager.Instance.GetProductDetails();
				}
				
				if(SparkPromoManager.Instance.HasRequest)
					GUI.enabled = true;
				
				GUIStyle sCenter = new GUIStyle(GUI.skin.box);
				sCenter.alignment = TextAnchor.MiddleCenter;
				GUI.Label(rStat, SparkPromoManager.Instance.Status, sCenter);
				
				GUI.BeginGroup(rInfo, string.Empty, "box");
				
				// info children
				float nLV = rInfo.width - lW - vS * 3;
				
				// default string
				string sInfo = "(press \"Get Product Details\" to fetch info)";
				string sPID = sInfo;
				string sTitle = sInfo;
				string sDescr = sInfo;
				string sPrice = sInfo;
				string sNPrice = sInfo;
				string sCUnit = sInfo;
				string sDate = sInfo;
				string sToken = sInfo;
				
				// Every field shows the placeholder until details arrive. After that, a null
				// field, or a price of exactly 0, shows "(not available)", while the product ID is
				// shown as given.
				if(SparkPromoManager.Instance.ProductDetails != null)
				{
					sPID = SparkPromoManager.Instance.ProductDetails.ProductId;
					sTitle = SparkPromoManager.Instance.ProductDetails.Title != null ? SparkPromoManager.Instance.ProductDetails.Title : "(not available)";
					sDescr = SparkPromoManager.Instance.ProductDetails.Description != null ? SparkPromoManager.Instance.ProductDetails.Description : "(not available)";
					sPrice = SparkPromoManager.Instance.ProductDetails.PriceString != null ? SparkPromoManager.Instance.ProductDetails.PriceString : "(not available)";
					sNPrice = SparkPromoManager.Instance.ProductDetails.Price != 0.0f ? SparkPromoManager.Instance.ProductDetails.Price.ToString() : "(not available)";
					sCUnit = SparkPromoManager.Instance.ProductDetails.CurrencyUnit != null ? SparkPromoManager.Instance.ProductDetails.CurrencyUnit : "(not available)";
					sDate = SparkPromoManager.Instance.ProductDetails.PurchaseDate.HasValue ? SparkPromoManager.Instance.ProductDetails.PurchaseDate.Value.ToString() : "(not available)";
					sToken = SparkPromoManager.Instance.ProductDetails.Token != null ? SparkPromoManager.Instance.ProductDetails.Token : "(not available)";
				}
				
				int pX = vS;
				int pY = vS;

				GUI.Label(new Rect(pX, pY, lW, lH), "Product ID:");
				GUI.Label(new Rect(pX + cm, pY, nLV, lH), sPID);
				pY += cv;

				GUI.Label(new Rect(pX, pY, lW, lH), "Title:");
				GUI.Label(new Rect(pX + cm, pY, nLV, lH), sTitle);
				pY += cv;

				GUI.Label(new Rect(pX, pY, lW, lH), "Description:");
				GUI.Label(new Rect(pX + cm, pY, nLV, lH), sDescr);
				pY += cv;

				GUI.Label(new Rect(pX, pY, lW, lH), "Price String:");
				GUI.Label(new Rect(pX + cm, pY, nLV, lH), sPrice);
				pY += cv;

				GUI.Label(new Rect(pX, pY, lW, lH), "Price:");
				GUI.Label(new Rect(pX + cm, pY, nLV, lH), sNPrice);
				pY += cv;

				GUI.Label(new Rect(pX, pY, lW, lH), "Currency Unit:");
				GUI.Label(new Rect(pX + cm, pY, nLV, lH), sCUnit);
				pY += cv;

				GUI.Label(new Rect(pX, pY, lW, lH), "Purchase Date:");
				GUI.Label(new Rect(pX + cm, pY, nLV, lH), sDate);
				pY += cv;

				GUI.Label(new Rect(pX, pY, lW, lH), "Token:");
				GUI.Label(new Rect(pX + cm, pY, nLV, lH), sToken);
				pY += cv;
				
				GUI.EndGroup();
				GUI.EndGroup();
			}
			else if(SparkPromoManager.Instance.HasStore)
			{
				// With a store but no product ID, or with no store at all, only a message fills
				// the box.
				GUI.Label(rBox, "Product ID was not set.", "box");
			}
			else
			{
				GUI.Label(rBox, "Store is not available.", "box");
			}
		}
	}
}
