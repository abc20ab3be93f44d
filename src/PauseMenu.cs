/*
 * Runs the in-level pause overlay. Awake creates the confirm dialog and a settings menu from
 * prefabs, fills in and wires the child buttons, sizes a full-screen input-blocking collider, and
 * starts hidden. show freezes time and turns off other in-game input, and hide turns that input
 * back on. Buttons that leave the level open the shared confirm dialog and turn off this menu's
 * colliders until the dialog closes. Update maps the Escape key to closing the top layer or
 * pausing, and it reads the settings menu and the MenuButton, so both are expected to be assigned
 * by then.
 */
using System;
using UnityEngine;
using TMPro;

public class PauseMenu : MonoBehaviour
{
	/// <summary>
	/// The instance created in Awake. It is null when the prefab needed for this device type is not
	/// assigned.
	/// </summary>
	public SettingsMenu SettingsMenu
	{
		get { return m_SettingsMenu; }
	}

	public bool Visible
	{
		get { return m_Visible; }
	}

	/// <summary>
	/// Write-only. Update and OnResumeButtonClicked use the value.
	/// </summary>
	public MenuButton MenuButton
	{
		set { m_MenuButton = value; }
	}

	void Awake()
	{
		LangManager lang = LangManager.Instance;
		transform.position = m_InitPosition;
		
		// Runs before showComponents(false), so labels, handlers and button positions are set
		// while the menu is still hidden.
		InitComponents();

		if(m_ConfirmMenuPrefab != null)
			m_ConfirmMenu = (Instantiate(m_ConfirmMenuPrefab) as GameObject).GetComponentInChildren<ConfirmMenu>();

		// Tablets use m_SettingsMenuPrefab. Other devices prefer m_MobileSettingsMenuPrefab and
		// fall back to m_SettingsMenuPrefab.
		if(MobileUtils.IsTablet)
		{
			if(m_SettingsMenuPrefab != null)
			{
				m_SettingsMenu = (Instantiate (m_SettingsMenuPrefab) as GameObject).GetComponentInChildren<SettingsMenu>();
				// Gives the settings menu a reference back to this pause menu.
				m_SettingsMenu.PauseMenu = this;
			}
		}
		else if(m_MobileSettingsMenuPrefab != null)
		{
			m_SettingsMenu = (Instantiate (m_MobileSettingsMenuPrefab) as GameObject).GetComponentInChildren<SettingsMenu>();
			m_SettingsMenu.PauseMenu = this;
		}
		else if(m_SettingsMenuPrefab != null)
		{
			m_SettingsMenu = (Instantiate (m_SettingsMenuPrefab) as GameObject).GetComponentInChildren<SettingsMenu>();
			m_SettingsMenu.PauseMenu = this;
		}

		// The prompts are looked up once here and reused by every confirm dialog this menu opens.
		m_MainMenuConfirmText = lang.GetTextWithNewLines("areYouSureYouWantToExitToMenu");
		m_MapConfirmText = lang.GetTextWithNewLines("areYouSureYouWantToExitToMap");
		m_RestartConfirmText = lang.GetTextWithNewLines("areYouSureYouWantToRestartLevel");
		
		// Each confirm dialog gets this as its close action, so dismissing the dialog makes this
		// menu's buttons clickable again.
		m_EnableComponentsDelegate = delegate(GuiBehavior b) {
			enableComponents(true);
		};
			
		var collider = GetComponent<BoxCollider2D>();
		if(collider != null)
		{
			var cam = GameObject.FindWithTag("GuiCamera").GetComponent<Camera>();
			// An orthographic camera shows 2 × size in height and height × aspect in width. For
			// example, size 5 and aspect 1.5 give a 15 × 10 collider covering the whole view,
			// which catches touches meant for the game underneath while the menu is shown.
			collider.size = new Vector2(cam.orthographicSize * cam.aspect * 2.0f, cam.orthographicSize * 2.0f);
		}
		
		showComponents(false);	
	}
	
	/// <summary>
	/// Matches the direct children by name. If the full game is not purchased, every call shifts
	/// the five menu buttons up. A call with fromSuccesfullPurchase true after purchase subtracts
	/// the same amounts to move them back. A purchased game with the default flag leaves positions
	/// as they are.
	/// </summary>
	public void InitComponents(bool fromSuccesfullPurchase = false)
	{
		LangManager lang = LangManager.Instance;
		
		//Fill fields in

		foreach(Transform go in gameObject.transform)
		{
		switch(go.name)
		{
			case "pauseButtonMainMenu":
			{
					go.GetComponentInChildren<TextMeshPro>().text = lang.GetText("pauseButtonMainMenu");
					// Handlers are assigned with =, so a further call of InitComponents (after a
					// purchase) replaces them and one click runs the action once.
					go.GetComponent<GuiBehavior>().OnMouseClick = delegate(GuiBehavior o) {
					OnMainMenuButtonClicked();
					};
					if(!SparkPromoManager.Instance.IsFullgamePurchased)
					{
						// The multiplier counts down from 4 (main menu) to 0 (resume), so adjacent
						// buttons also move 13 units further apart. For example, with
						// m_ChangedOffsetY 20, main menu rises 72, map 59, settings 46, restart 33
						// and resume 20.
						go.localPosition = new Vector3(go.localPosition.x, go.localPosition.y + m_ChangedOffsetY + 4 * m_OffsetYSqueeze, go.localPosition.z);
					}
					else if(fromSuccesfullPurchase)
					{
						// This subtracts exactly what the unpurchased branch added, so it expects
						// that shift to have been applied by an earlier call.
						go.localPosition = new Vector3(go.localPosition.x, go.localPosition.y - m_ChangedOffsetY - 4 * m_OffsetYSqueeze, go.localPosition.z);
					}
			}
				break;
			
			case "pauseButtonMap":
			{
					go.GetComponentInChildren<TextMeshPro>().text = lang.GetText("pauseButtonMap");
					go.GetComponent<GuiBehavior>().OnMouseClick = delegate(GuiBehavior o) {
					OnMapButtonClicked();
					};
					if(!SparkPromoManager.Instance.IsFullgamePurchased)
					{
						go.localPosition = new Vector3(go.localPosition.x, go.localPosition.y + m_ChangedOffsetY + 3 * m_OffsetYSqueeze, go.localPosition.z);
					}
					else if(fromSuccesfullPurchase)
					{
						go.localPosition = new Vector3(go.localPosition.x, go.localPosition.y - m_ChangedOffsetY - 3 * m_OffsetYSqueeze, go.localPosition.z);
					}
			}
				break;

			case "pauseButtonSettings":
			{
					go.GetComponentInChildren<TextMeshPro>().text = lang.GetText("pauseButtonSettings");
					go.GetComponent<GuiBehavior>().OnMouseClick = delegate(GuiBehavior o) {
					OnSettingsButtonClicked();
					};
					if(!SparkPromoManager.Instance.IsFullgamePurchased)
					{
						go.localPosition = new Vector3(go.localPosition.x, go.localPosition.y + m_ChangedOffsetY + 2 * m_OffsetYSqueeze, go.localPosition.z);
					}
					else if(fromSuccesfullPurchase)
					{
						go.localPosition = new Vector3(go.localPosition.x, go.localPosition.y - m_ChangedOffsetY - 2 * m_OffsetYSqueeze, go.localPosition.z);
					}
			}
				break;

			case "pauseButtonRestart":
			{
					go.GetComponentInChildren<TextMeshPro>().text = lang.GetText("pauseButtonRestart");
					go.GetComponent<GuiBehavior>().OnMouseClick = delegate(GuiBehavior o) {
					OnRestartButtonClicked();
					};
					if(!SparkPromoManager.Instance.IsFullgamePurchased)
					{
						go.localPosition = new Vector3(go.localPosition.x, go.localPosition.y + m_ChangedOffsetY + m_OffsetYSqueeze, go.localPosition.z);
					}
					else if(fromSuccesfullPurchase)
					{
						go.localPosition = new Vector3(go.localPosition.x, go.localPosition.y - m_ChangedOffsetY - m_OffsetYSqueeze, go.localPosition.z);
					}
			}
				break;

				case "pauseButtonResume":
			{
					go.GetComponentInChildren<TextMeshPro>().text = lang.GetText("pauseButtonResume");
					go.GetComponent<GuiBehavior>().OnMouseClick = delegate(GuiBehavior o) {
					OnResumeButtonClicked();
					};
					if(!SparkPromoManager.Instance.IsFullgamePurchased)
					{
						go.localPosition = new Vector3(go.localPosition.x, go.localPosition.y + m_ChangedOffsetY, go.localPosition.z);
					}
					else if(fromSuccesfullPurchase)
					{
						go.localPosition = new Vector3(go.localPosition.x, go.localPosition.y - m_ChangedOffsetY, go.localPosition.z);
					}
						pauseMenuResumeButtonRef = go.GetComponent<GuiBehavior>();
			}
				break;
			
			case "pauseUnlockNowButton":
			{
					go.GetComponentInChildren<TextMeshPro>().text = lang.GetText("paywallUnlock");
					go.GetComponent<GuiBehavior>().OnMouseClick = delegate(GuiBehavior o) {
					OnUnlockButtonClicked();
					};
					// The unlock button is reset to its fixed position on every call and is active
					// only while the full game is not purchased.
					go.localPosition = m_UnlockButtonPos;
					if(!SparkPromoManager.Instance.IsFullgamePurchased)
					{
						go.gameObject.SetActive(true);
					}
					else
					{
						go.gameObject.SetActive(false);	
					}	
						pauseMenuUnlockButtonRef = go.GetComponent<GuiBehavior>();
				}
				break;

				case "pauseGameCenterButton":
				{
					// This button is deactivated on every call.
					go.gameObject.SetActive(false);	
				}
				break;
				
				case "pauseGameCircleButton":
				{
					// The achievement and leaderboard buttons are active and wired only on the
					// matching social platform, and are deactivated otherwise.
					if(SocialManager.Instance.IsAmazon)
					{
						go.gameObject.SetActive(true);
						// As above, the handler is assigned with =, so repeated calls replace it
						// instead of stacking.
						go.GetComponent<GuiBehavior>().OnMouseClick = delegate(GuiBehavior g) {
							SocialManager.Instance.ShowAchievementUI();
						};
					}
					else
					{
						go.gameObject.SetActive(false);	
					}
				}
				break;
				
				case "pauseGoogleAchievementsButton":
				{
					if(SocialManager.Instance.IsGoogle)
					{
						go.gameObject.SetActive(true);
						go.GetComponent<GuiBehavior>().OnMouseClick = delegate(GuiBehavior g) {
							SocialManager.Instance.ShowAchievementUI();
						};
					}
					else
					{
						go.gameObject.SetActive(false);	
					}
				}
				break;
				
				case "pauseGoogleLeaderboardsButton":
				{
					if(SocialManager.Instance.IsGoogle)
					{
						go.gameObject.SetActive(true);
						go.GetComponent<GuiBehavior>().OnMouseClick = delegate(GuiBehavior g) {
							SocialManager.Instance.ShowLeaderbordUI();
						};
					}
					else
					{
						go.gameObject.SetActive(false);	
					}
				}
				break;
		 }
		}	
	}
	
	/// <summary>
	/// Escape cases are tried in order, and the first match wins. Settings blocks everything, then
	/// briefing, then pausing, then the confirm dialog, then resuming.
	/// </summary>
	void Update()
	{
		//Only hardware back button can trigger this
		if(Input.GetKeyUp(KeyCode.Escape))
		{
			//if settings menu visible
			if(m_SettingsMenu.Visible)
			{
				// While settings is open, Escape does nothing here.
				return;
			}
			if(IngameMenu.Instance.BriefingMenu.m_Visible == true)
			{
				IngameMenu.Instance.BriefingMenu.hide();
			}
			//if Ingame menu is not visible, pause game
			else if(!IngameMenu.Instance.IsDialogueMenuActive && !m_MenuButton.PauseMenu.Visible)
			{
				// This pauses through the MenuButton when no dialogue is running and the pause
				// menu is not shown.
				m_MenuButton.OnApplicationPause(true);
			}
			else if(m_ConfirmMenu.Visible)
			{
				// Closes only the confirm dialog, so the pause menu stays open behind it.
				m_ConfirmMenu.hideWithAction();
			}
			//if Ingame menu is opened, hide it
			else
			{
				hideWithAction();
			}
		}
	}
	/// <summary>
	/// Toggles drawing and clicking for the whole hierarchy. It is the only place m_Visible
	/// changes.
	/// </summary>
	void showComponents(bool isTrue)
	{
		Renderer[] renderers = gameObject.GetComponentsInChildren<Renderer>();
		foreach (Renderer r in renderers)
		{
			r.enabled = isTrue;
		}		
		Collider2D[] colliders = gameObject.GetComponentsInChildren<Collider2D>();
		foreach (Collider2D c in colliders)
		{
			c.enabled = isTrue;
		}
		
		BoxCollider2D collider = GetComponent<BoxCollider2D>();
		if(collider != null)
		{
			collider.enabled = isTrue;
		}
		
		m_Visible = isTrue;
	}
	
	/// <summary>
	/// Touches colliders only, so the menu stays drawn but ignores clicks while a dialog or
	/// settings sits on top. m_Visible is unchanged.
	/// </summary>
	void enableComponents(bool isTrue)
	{
		Collider2D[] colliders = gameObject.GetComponentsInChildren<Collider2D>();
		foreach (Collider2D c in colliders)
		{
			c.enabled = isTrue;
		}
		
		BoxCollider2D collider = GetComponent<BoxCollider2D>();
		if(collider != null)
		{
			collider.enabled = isTrue;
		}
	}
	
	//When Ingame Menu is shown, game is paused
	/// <summary>
	/// Shows the pause menu and pauses the game.
	/// </summary>                        
	public void show()
	{
		showComponents(true);
				
		Time.timeScale = 0.0f;			//Stop game when opening Ingame menu
		// Objects stop colliding while paused. hide decides whether to restore this.
		ObjectBase.IgnoreCollisionsOnObjects = true;
		
		// Bonus and goal buttons are turned off so only the pause menu takes input.
		BonusMenu.Instance.EnableComponents(false);
		IngameMenu.Instance.EnableGoalButtons(false);
		IngameMenu.Instance.MenuVisible = true;
	}
	
	//After menu is hidden, game is resumed
	public void hide()
	{
		showComponents(false);
		
		// Time is not reset directly here, even though show set it to 0.
		IngameMenu.Instance.resumeGame();
		
		// During a blocking tutorial, collisions stay ignored and the tutorial unlocks its own
		// objects instead.
		if(Tutorial.Instance != null && Tutorial.Instance.IsBlocking)
		{
			Tutorial.Instance.UnlockTutorialObjects();
		}
		else
		{
			ObjectBase.IgnoreCollisionsOnObjects = false;
		}
		
		BonusMenu.Instance.EnableComponents(true);
		IngameMenu.Instance.EnableGoalButtons(true);
		IngameMenu.Instance.MenuVisible = false;
	}
	
	/// <summary>
	/// Goes through the resume path, so Escape also re-arms the MenuButton.
	/// </summary>
	public void hideWithAction()
	{
		OnResumeButtonClicked();
	}
	
	private void OnUnlockButtonClicked()
	{
		GuiBehavior.MouseDelegate onConfirmDelegate = delegate(GuiBehavior ooo)
		{
			// The scale is set back to 1 before loading, because show left it at 0.
			Time.timeScale = 1.0f;
			LoadingMenu.LoadLevel("paywall", string.Empty);
			// Saved game state is deleted after the paywall load is requested.
			Singleton<GameStateManager>.Instance.Delete();
		};

		GuiBehavior.MouseDelegate onCloseDelegate = m_EnableComponentsDelegate;
		
		m_ConfirmMenu.setConfirmMenu(m_MainMenuConfirmText, onConfirmDelegate, onCloseDelegate);
		m_ConfirmMenu.show();
		// Colliders are turned off after the dialog opens. The close delegate from Awake turns
		// them back on.
		enableComponents(false);
	}
	
	private void OnResumeButtonClicked()
	{
		hide();
		// Re-arms the menu button so the game can be paused again.
		m_MenuButton.Activate = true;
		m_MenuButton.SetFrameDisabled = 0;
	}
	
	private void OnRestartButtonClicked()
	{
		GuiBehavior.MouseDelegate onConfirmDelegate = delegate(GuiBehavior ooo)
		{
			// Bonuses are turned off before the current level is reloaded by its id.
			BonusMenu.Instance.TurnOffAllBonuses();
			LoadingMenu.LoadLevel(LevelManager.Instance.LevelID, string.Empty);
		};
		
		GuiBehavior.MouseDelegate onCloseDelegate = m_EnableComponentsDelegate;

		m_ConfirmMenu.setConfirmMenu(m_RestartConfirmText, onConfirmDelegate, onCloseDelegate);
		m_ConfirmMenu.show();
		enableComponents(false);
	}
	
	private void OnSettingsButtonClicked()
	{
		// Colliders stay off until OnSettingsChanged re-enables them.
		m_SettingsMenu.show();
		enableComponents(false);
	}
	
	private void OnMapButtonClicked()
	{	
		GuiBehavior.MouseDelegate onConfirmDelegate;
		
		// Scenes whose name starts with "x" return to "CElevelMenu", and every other scene returns
		// to "levelMenu".
		if (Application.loadedLevelName.StartsWith("x"))
		{
			onConfirmDelegate =	delegate(GuiBehavior ooo)
			{
				Time.timeScale = 1.0f;
				LoadingMenu.LoadLevel("CElevelMenu", string.Empty);
			};
		}
		else
		{
			onConfirmDelegate =	delegate(GuiBehavior ooo)
			{
				Time.timeScale = 1.0f;
				LoadingMenu.LoadLevel("levelMenu", string.Empty);
			};
		}
		
		GuiBehavior.MouseDelegate onCloseDelegate = m_EnableComponentsDelegate;
		
		m_ConfirmMenu.setConfirmMenu(m_MapConfirmText, onConfirmDelegate, onCloseDelegate);
		m_ConfirmMenu.show();
		enableComponents(false);
	}
	
	private void OnMainMenuButtonClicked()
	{
		GuiBehavior.MouseDelegate onConfirmDelegate =	delegate(GuiBehavior ooo)
		{
			Time.timeScale = 1.0f;
			LoadingMenu.LoadLevel("mainMenu", string.Empty);
		};
		
		GuiBehavior.MouseDelegate onCloseDelegate = m_EnableComponentsDelegate;
		
		m_ConfirmMenu.setConfirmMenu(m_MainMenuConfirmText, onConfirmDelegate, onCloseDelegate);
		m_ConfirmMenu.show();
		enableComponents(false);
	}
	
	/// <summary>
	/// Restores clicking on this menu after the settings menu has been shown.
	/// </summary>
	public void OnSettingsChanged()
	{
		enableComponents(true);
	}
	
	public float m_FadeInTime;
	/// <summary>
	/// The m_ conf m_ menu prefab.
	/// </summary>
	public UnityEngine.Object m_ConfirmMenuPrefab;
	/// <summary>
	/// The m_ settings menu prefab.
	/// </summary>
	public UnityEngine.Object m_SettingsMenuPrefab;
	/// <summary>
	/// The m_ standalone settings menu prefab.
	/// </summary>
	public UnityEngine.Object m_StandaloneSettingsMenuPrefab;
	/// <summary>
	/// The m_ mobile settings menu prefab.
	/// </summary>
	public UnityEngine.Object m_MobileSettingsMenuPrefab;
	/// <summary>
	/// The m_ init position.
	/// </summary>
	public Vector2 m_InitPosition;
	/// <summary>
	/// The m_ unlock button position
	/// </summary>
	public Vector2 m_UnlockButtonPos;
	/// <summary>
	/// The m_ changed y offset if full game purchased
	/// </summary>
	public float m_ChangedOffsetY;
	/// <summary>
	/// The m_ Y offset squeeze if full game purchased
	/// </summary>
	private float m_OffsetYSqueeze = 13.0f;

	/// <summary>
	/// Reflects the last showComponents call, and Update reads it through Visible.
	/// </summary>
	private bool m_Visible;
	private MenuButton m_MenuButton;
	private ConfirmMenu m_ConfirmMenu;
	private SettingsMenu m_SettingsMenu;
	private string m_RestartConfirmText;
	private string m_MapConfirmText;
	private string m_MainMenuConfirmText;
	private string m_UnlockConfirmText;
    private GuiBehavior pauseMenuResumeButtonRef;
    public GuiBehavior pauseMenuUnlockButtonRef;
	/// <summary>
	/// Built once in Awake and shared as the close action of every confirm dialog.
	/// </summary>
	private GuiBehavior.MouseDelegate m_EnableComponentsDelegate;
}
