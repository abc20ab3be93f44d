/*
 * Hosts one SparkPromo UI on a camera. It creates a dashboard or more-games UI through
 * SparkPromoClient, runs the client and feeds it input in Update, and draws the UI in
 * OnPostRender. Closing is deferred: DisposeUI and the nested EventHandler only raise m_DisposeUI,
 * and the next Update disposes the UI after that frame's client update and input. Depending on the
 * current scene, Update may then start a coroutine that loads another scene. IsActive is mirrored
 * into SparkPromoManager, and the splash menu, when assigned, is shown after the UI closes.
 */
using System;
using System.Collections;
using SparkPromo.Bridge.API;
using UnityEngine;

public class SparkPromoCameraHelper : MonoBehaviour
{
	public SplashScreenMenu m_splashMenu;
	private bool m_ShowDebugGui = true;
	private bool m_IsActive = false;
	private bool m_DisposeUI = false;
	private bool m_IsPaywallScene = false;
	private bool m_LoadVillaMenuAfterFrame = false;
	private MonoBehaviour CustomUI;
	private bool LoadMenuAfterFrame = false;
	
	public bool LoadVillaMenuAfterFrame{
		get {return m_LoadVillaMenuAfterFrame;}
		set{ m_LoadVillaMenuAfterFrame = value;}
	}	
	public bool IsActive {
		get { return m_IsActive; }
		set {
			m_IsActive = value;
			// Mirrors the flag into SparkPromoManager so code outside this component can see
			// whether the promo UI is up.
			Singleton<SparkPromoManager>.Instance.IsActiveUI = value;
		}
	}
	
	public void Close() {
		// Clears IsActive here because StartSplash only does so when a splash menu is assigned.
		IsActive = false;
		DisposeUI();
		StartSplash ();
	}
	
	private void DisposeUI() {
		// Only flags the request; the UI is torn down in Update, so a dismiss raised from the UI's
		// own input or event callbacks does not dispose it during that call.
		m_DisposeUI = true;
	}
	private IEnumerator LoadMMAfterFrame() {	
		//For some weird reasons that i did not have time to investigate
		//SetColor disables the gameojbect so we need to force the renderer on					
		Paywall.Instance.transform.Find("Logo").gameObject.renderer.enabled = true;
		//waiting about 5 frames, this was the most accurate estimation
		//of the time it takes for the Stuffy and the Buffy to load
		yield return null;
		yield return null;
		yield return null;
		yield return null;
		yield return null; 
		LoadingMenu.LoadLevel("mainMenu", string.Empty); 
	}
	private IEnumerator LoadVMAfterFrame() {	
		//waiting about 5 frames, this was the most accurate estimation
		//of the time it takes for the Stuffy and the Buffy to load
		yield return null;
		yield return null;
		yield return null;
		yield return null;
		yield return null; 
		LoadingMenu.LoadLevel("villaMenu", string.Empty); 
	}
	private void StartSplash()
	{
		if (m_splashMenu != null)
		{
			IsActive = false;
			m_splashMenu.ShowSplashScreen();
		}
	}

	private bool HasCustomUI {
		get { return CustomUI != null; }
	}
	private bool HasEnabledCustomUI {
		get { return HasCustomUI && CustomUI.enabled; }
	}

	void OnGUI()
	{
		//Use to trigger "Mock store code for testing
		if (m_ShowDebugGui && Singleton<SaveManager>.Instance.IsGoldProfile)
		{
			// Buttons are 40 px high with a mouse and 80 px otherwise, and each one sits boxHeight
			// + 10 below the previous. With a mouse, the first button lands at y = 60 and the
			// second at y = 110.
			int boxX = 10, boxY = 10, boxWidth = 140, boxHeight = Input.mousePresent ? 40 : 80, boxPad = 10, boxSpace = boxHeight + boxPad;
			
			// The mock-store buttons appear only on the paywall scene while no promo UI is open.
			if (m_UI == null && m_IsPaywallScene)
			{
					boxY += boxSpace;
					if (GUI.Button(new Rect(boxX, boxY, boxWidth, boxHeight), "Set MockStore"))
					{
						SetMockStore();
					}
				boxY += boxSpace;
				if (GUI.Button(new Rect(boxX, boxY, boxWidth, boxHeight), "Revert MockStore"))
				{
					RevertMockStore();
				}
				boxY += boxSpace;
			}		
		}
	}
	
	private void SetMockStore()
	{
		Singleton<SparkPromoManager>.Instance.SetDebugMockStore();
	}
	
	private void RevertMockStore()
	{
		Singleton<SparkPromoManager>.Instance.RevertDebugMockStore();
	}

	public void Start() {
		// With no splash menu assigned, nothing is shown on start.
		if (m_splashMenu != null) {
			DisplayLandingPage();	
		}
	}

	public void OnDestroy() {
		if (HasEnabledCustomUI) {
			CustomUI.enabled = false;
		}
		// Disposed at once: no Update runs after this.
		DoDisposeUI();
	}
	
	public void Awake(){
		if(Application.loadedLevelName == "mainMenu"){
			m_IsPaywallScene = true;
		}else{
			m_IsPaywallScene = false;
		}
		// The main camera is the fallback; an object tagged GuiCamera, when present, replaces it
		// as the camera SparkPromoManager uses.
		Singleton<SparkPromoManager>.Instance.ActiveCamera = Camera.main;
		if(GameObject.FindGameObjectWithTag("GuiCamera")!= null){
			Singleton<SparkPromoManager>.Instance.ActiveCamera = GameObject.FindGameObjectWithTag("GuiCamera").GetComponent<Camera>();
		}
	}
	
	public void Update() {
		// Sampled before the client update and input, so a request raised during them waits for
		// the next frame's Update. For example, a close press handled in UpdateInput this frame is
		// disposed one frame later.
		bool disposeOld = m_DisposeUI;

		SparkPromoClient.Update();
		if (m_UI != null) {
			SparkPromoClient.UpdateInput(m_UI);
		}
		
		if (disposeOld) {
			DoDisposeUI();
			// After disposal, a cutscene scene with the villa flag set loads the villa menu, while
			// the paywall scene returns to the main menu. The villa flag is cleared so that load
			// starts only once.
			if(m_LoadVillaMenuAfterFrame && Application.loadedLevelName == "cutsceneMenu")
			{
				m_LoadVillaMenuAfterFrame = false;
				StartCoroutine(LoadVMAfterFrame());
			}
			else if (Application.loadedLevelName == "paywall")
			{
				LoadMenuAfterFrame = false;
				StartCoroutine(LoadMMAfterFrame());
			}
		}
	}
	/// <summary>
	/// Runs after this camera renders, so the UI is drawn over the camera's image.
	/// </summary>
	public void OnPostRender() {
		if (m_UI != null) {
			SparkPromoClient.Render(m_UI);
		}
	}

	/// <summary>
	/// Disables the previous custom UI before swapping, so at most one is enabled; passing null
	/// only disables the current one.
	/// </summary>
	private void ShowCustomUI(MonoBehaviour customUI) {
		if (HasCustomUI) {
			CustomUI.enabled = false;
		}
		
		CustomUI = customUI;
		
		if (HasCustomUI) {
			CustomUI.enabled = true;
		}
	}
	
	/// <summary>
	/// Returns false for a null UI, after logging and showing the splash when one is assigned.
	/// Otherwise it installs the shared EventHandler, which is created on first use and reused for
	/// later UIs.
	/// </summary>
	private bool NewUI(IUI newUi) {
		if (newUi == null) {
			Debug.LogError("NewUI called without UI");
		}

		m_UI = newUi;
		if (m_UI == null) {
			if (m_splashMenu != null) {
				StartSplash();
			}
			return false;
		}

		if (m_UIEventHandler == null) {
			m_UIEventHandler = new EventHandler(this);
		}
		m_UI.EventHandler = m_UIEventHandler;

		return true;
	}
	
	/// <summary>
	/// Clears the pending flag first, then detaches the handler so the UI holds no handler while it
	/// is disposed. With no UI, only the flag is cleared.
	/// </summary>
	private void DoDisposeUI() {
		m_DisposeUI = false;
		
		if (m_UI != null) {
			m_UI.EventHandler = null;
			
			m_UI.Dispose();
			m_UI = null;
		}
	}

	private IUI m_UI;
	private EventHandler m_UIEventHandler;

	public void DisplayLandingPage() {
		// Disposes any current UI first so only one m_UI exists. If the client is not initialized,
		// CreateDashboard returns null and NewUI reports failure.
		DoDisposeUI();
		if (NewUI(SparkPromoClient.CreateDashboard())) {
			IsActive = true;
		}
		else {
			Debug.LogWarning("DisplayLandingPage could not create UI");
		}
	}

	public void DisplayMoreGamesPage() {
		DoDisposeUI();
		if (NewUI(SparkPromoClient.CreateMoreGames())) {
			IsActive = true;
		}
		else {
			Debug.LogWarning("DisplayMoreGamesPage could not create UI");
		}
	}

	private class EventHandler : IUIEventHandler {

		/// <summary>
		/// Held weakly so the handler, which the UI keeps, does not keep this component reachable.
		/// </summary>
		private WeakReference m_Owner;

		public EventHandler(SparkPromoCameraHelper owner) {
			m_Owner = new WeakReference(owner);
		}

		public void OnDismiss() {
			(m_Owner.Target as SparkPromoCameraHelper).DisposeUI();
		}

		public void OnButtonPressed(string id) {
			Debug.Log("SparkPromo: Button \"" + id + "\" pressed.");
			// The tile button closes the UI and shows the splash; the close button also clears
			// IsActive.
			if (id == "crosspromo.button.tile") {
				(m_Owner.Target as SparkPromoCameraHelper).DisposeUI();
				(m_Owner.Target as SparkPromoCameraHelper).StartSplash();
			}
			else if (id == "ui.button.close")
			{
				(m_Owner.Target as SparkPromoCameraHelper).IsActive = false;
				(m_Owner.Target as SparkPromoCameraHelper).DisposeUI();
				(m_Owner.Target as SparkPromoCameraHelper).StartSplash();
			}
		}
	}
}
