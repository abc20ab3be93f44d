using System;
using System.Xml.Linq;
using System.Collections.Generic;
using UnityEngine;
using SparkPromo.Bridge.API;
using SparkPromo.Bridge.Purchasing;

public class SparkPromoManager : Singleton<SparkPromoManager>, SparkPromo.Bridge.API.IStoreEventHandler
{
    private string m_GameConfigFilepath;	//.xml path
	public string m_GameID = String.Empty;							//Spark Promo Client Game ID
	public string m_ProductID = String.Empty;						//.xml Product ID.  Must match appropriate store.  SparkPromoClient ex: com.sparkpromo.theclient.fullgame.
	private bool m_IsActive;
	public bool m_ShowMockStore;           //Prepares Gold profile with fake data from Spark Promo for testing purposes.
	private bool m_FirstTimePaywall;        //First time paywall?
	private bool m_PaywallRequestFromGame;  //Paywall request from game?
	
	[SerializeField]
	private bool m_IsFullgamePurchased;		//Set true when full product has been downloaded from Spark Promo.

	private int m_DiscountAmount;

	//=================== Spark Promo Variables ===================

	private IStore m_Store;                                             // Current store bridge interface
	private IStoreInfo m_StoreInfo;										// Store Info for retrieved information about client/product.
    
	public bool FirstTimePaywall { set { m_FirstTimePaywall = value; } get { return m_FirstTimePaywall; } }

	public bool PaywallRequestFromGame { set { m_PaywallRequestFromGame = value; } get { return m_PaywallRequestFromGame; } }

    public string ProductID { get { return m_ProductID; } }             // Get current product ID

	public bool IsFullgamePurchased { get { return m_IsFullgamePurchased; } }

	/// <summary>
	/// Reads the store info directly, so it throws if initialization failed and m_StoreInfo was
	/// never set.
	/// </summary>
	public int DiscountAmount { get { return m_StoreInfo.PriceDrop; } }

	private IProductDetails m_ProductDetails;                           // Retrieved product details.

	public IStoreInfo StoreInfo { get { return m_StoreInfo; } }			// Get current store.

	public IStore Store { get { return m_Store; } }						// Get current store.
	public IProductDetails ProductDetails { get { return m_ProductDetails; } }	// Get product details.
	
	private RequestId m_CurrentRequest = RequestId.Empty;				// Retrieved current request ID.
    
	public RequestId CurrentRequest { get { return m_CurrentRequest; } }	// Get request ID.
    
	private string m_Status = "(unknown status)";						// Debug status updated in callbacks.

	public string Status { get { return m_Status; } }					// Debug status.

    private bool m_HasProductID { get { return !string.IsNullOrEmpty(ProductID); } }
    
	private bool m_HasStore { get { return m_Store != null; } }
    
	private bool m_HasRequest { get { return m_CurrentRequest != RequestId.Empty; } }
    
    public bool HasProductID { get { return m_HasProductID; } }
    
	public bool HasStore { get { return m_HasStore; } }
    
	public bool HasRequest { get { return m_HasRequest; } }

    public void DebugPurchase()
    {
        m_IsFullgamePurchased = true;
    }

	//~~~~~~~~~~~~~~~~~~~~~~~~~~~
    public bool IsActiveUI
    {
        get
        {
            return m_IsActive;
        }
        set
        {
            m_IsActive = value;
        }
    }

    //If SparkPromo failed to initialize, is called on level loads until initialized successfully.
    public bool InitSuccessfull
    {
        get
        {
            return m_InitSuccessfull;
        }
    }

    private bool m_InitSuccessfull;

    public Camera ActiveCamera
    {
		get{return m_ActiveCamera;}
		set{m_ActiveCamera = value;}
	}
	
	public Camera m_ActiveCamera;
    

    public void OnLevelWasLoaded()
    {
        if (!InitSuccessfull)
        {
            // Awake runs again only while initialization has not succeeded; it also resets
            // FirstTimePaywall to true and rereads the config.
            Awake();    //Must retry initialize in case network connection from previous fail.
        }
    }

    public override void Awake()
    {
        base.Awake();  //Calls Singleton's Awake() method.
        m_FirstTimePaywall = true;
        m_GameConfigFilepath = "gameconfig";
        m_InitSuccessfull = false;
        
        // Ownership is read from saved data before the client starts, so an owned game stays
        // unlocked when initialization fails or GameID is empty.
        this.m_IsFullgamePurchased = Singleton<SaveManager>.Instance.WP8Unlocked;
        LoadGameID();

        // A full version flagged by SaveManager also counts as purchased, even when WP8Unlocked
        // was never saved.
        if (SaveManager.IsFullVersion && !m_IsFullgamePurchased)
        {
            m_IsFullgamePurchased = SaveManager.IsFullVersion;
        }

		// Without a GameID from the config the client is never initialized and m_Store stays null,
		// so Purchase, RestorePurchases and GetProductDetails would throw.
		if (String.IsNullOrEmpty(m_GameID)) 
		{
			Debug.LogError("SparkPromo: GameID is not set.");
			return;
		}

		//  Initialize the SparkPromo client.
		if (SparkPromoClient.Initialize(m_GameID))
		{
			Debug.Log("SparkPromo: initialized.");
            m_InitSuccessfull = true;
        }
		else
		{
			Debug.LogError("SparkPromo: initialization failed.");
            m_InitSuccessfull = false;
            return;
		}
        
        m_IsActive = false; //SparkPromo screen is toggled inactive on new level loaded.

        // Get current store and store info.
		m_Store = SparkPromoClient.Store;
		m_StoreInfo = SparkPromoClient.StoreInfo;
	}

	/// <summary>
	/// Only Gold profiles can swap in the mock store; for other profiles this and
	/// RevertDebugMockStore do nothing.
	/// </summary>
	public void SetDebugMockStore()
	{
        if (Singleton<SaveManager>.Instance.IsGoldProfile)
        {                
		    // Events from the mock store are dispatched in Update just like the real store's.
		    m_Store = new MockStore();
		    m_ShowMockStore = true;
        }
	}
    
    public void RevertDebugMockStore()
    {
        if (Singleton<SaveManager>.Instance.IsGoldProfile)
        {
            m_Store = SparkPromoClient.Store;
            m_ShowMockStore = false;
        }
    }
    
    public void Update()
    {
		// The store can raise purchasing events even without requests so catch
		// them here on every frame.
		if (m_HasStore)
            m_Store.DispatchEvents(this);
	}

	public void ShowLandingPage()
	{
        if (m_ActiveCamera != null)
        {
            // Each Show method needs a SparkPromoCameraHelper on the active camera; nothing is
            // shown while no camera is set.
            m_ActiveCamera.GetComponent<SparkPromoCameraHelper>().DisplayLandingPage();
        }
	}

	public void ShowMoreGames()
	{
        if (m_ActiveCamera != null)
        {
            m_ActiveCamera.GetComponent<SparkPromoCameraHelper>().DisplayMoreGamesPage();
        }
    }

    public void ShowMoreGamesAfterLastLevel()
    {
        if (m_ActiveCamera != null)
        {
            m_ActiveCamera.GetComponent<SparkPromoCameraHelper>().DisplayMoreGamesPage();
            // Sets a flag on the camera helper so the villa menu loads after the more-games page
            // is shown.
            m_ActiveCamera.GetComponent<SparkPromoCameraHelper>().LoadVillaMenuAfterFrame = true;
        }
    }



	public void SendNewsletter()
	{
		SparkPromoClient.Newsletter.Send();
	}

	public void RateApp()
	{
		SparkPromoClient.Rating.Rate();
	}

	//This method presents the user with the Rate Prompt screen if criteria is met.
	public void DisplayRatePrompt()
	{
		SparkPromoClient.Rating.ShowRatePrompt();
	}

	/// <summary>
	/// Kept only in memory, so each level name prompts at most once per run and the list starts
	/// empty again after a restart.
	/// </summary>
	private List<String> m_ShownLevelPrompts = new List<string>();

	//Overloaded method allows user to specify level name for which to show the promp.
	public void DisplayRatePrompt(String lvlName)
	{
		if (m_ShownLevelPrompts.Contains(lvlName))
			return;

		m_ShownLevelPrompts.Add(lvlName);

		SparkPromoClient.Rating.ShowRatePrompt();
	}

	protected override void OnApplicationQuit()
	{
		// Clean up.
		if (SparkPromoClient.IsInitialized)
		{
			// The client is disposed only when it was initialized, so quitting after a failed init
			// skips Dispose.
			SparkPromoClient.Dispose();
			Debug.Log("SparkPromo: disposed.");
		}
		
		base.OnApplicationQuit();
	}

	private void LoadGameID()
	{
		TextAsset textResource = null;
		XDocument gameConfigDoc = null;
		
		// The config is loaded from a Resources text asset named "gameconfig"; if it is missing,
		// both IDs stay empty.
		textResource = Resources.Load(m_GameConfigFilepath) as TextAsset;
		
		if (textResource != null)
		{
			gameConfigDoc = XDocument.Parse(textResource.text);
		}

		if (gameConfigDoc == null)
			return;

		// Element(...).Value throws if either element is missing from the root, which aborts Awake
		// before the client starts.
		string clientId = gameConfigDoc.Root.Element("SparkPromoClientId").Value;
        string productId = gameConfigDoc.Root.Element("ProductId").Value;
        m_ProductID = productId;
		m_GameID = clientId;
	}

	public void Purchase()
	{
		// The store returns RequestId.Empty when the request cannot start; the loading screen is
		// shown only for an accepted request.
		m_CurrentRequest = m_Store.Purchase(ProductID);
		if (m_CurrentRequest != RequestId.Empty)
		{
            //pop loading screen
            if (Paywall.Instance != null)
            {
                Paywall.Instance.ShowLoading();
            }
            m_Status = "Requesting purchase...";
		}
		else
		{
			m_Status = "Purchase request failed.";
        }
	}

	//Only used on Android platform.
	public void RestorePurchases()
	{
		m_CurrentRequest = m_Store.RestorePurchases();
		if (m_CurrentRequest != RequestId.Empty)
		{
			m_Status = "Requesting purchases restore...";
            //pop loading screen
            if (Paywall.Instance != null)
            {
                Paywall.Instance.ShowLoading();
            }
		}
		else
		{
			m_Status = "Purchases restore request failed.";
		}
	}

	public void GetProductDetails()
	{
		m_CurrentRequest = m_Store.GetProductDetails(ProductID);
		if (m_CurrentRequest != RequestId.Empty)
		{
			m_Status = "Requesting product details...";
            //pop loading screen
            if (Paywall.Instance != null)
            {
                Paywall.Instance.ShowLoading();
            }
		}
		else
		{
			m_Status = "Product details request failed.";
		}
	}

	public void OnPurchaseFinished(RequestId requestId, string productId, PurchaseRequestState type, string extraMessage)
	{
		m_Status = "Purchase finished with status " + type;
		// Product IDs are compared ignoring case, and a null productId from the store never
		// unlocks the game.
		if (productId!=null && string.Equals(productId, ProductID, StringComparison.OrdinalIgnoreCase))
        {
			// AlreadyOwned unlocks the same way as a fresh purchase, so buying again on an owned
			// account still restores access.
			if (type==PurchaseRequestState.Purchased || type==PurchaseRequestState.AlreadyOwned)
            {
                m_IsFullgamePurchased = true;
                
                //Making WP8Unlocked temporary save data until demo to full game popup triggers (IsFullgamePurchased does that).  Then undo this save data if need be.
                Singleton<SaveManager>.Instance.WP8Unlocked = true;
                Singleton<SaveManager>.Instance.SaveStoreCache();

            }
		}
		if (extraMessage != null)
		{
			m_Status += "\nDetails: " + extraMessage;
		}

		// The request is cleared whatever the outcome, so HasRequest is false after every finished
		// purchase.
		m_CurrentRequest = RequestId.Empty;

        //clear loading screen
        if (Paywall.Instance != null)
        {
            Paywall.Instance.HideLoading();
        }
        // The reload happens for any finished purchase callback once the game is owned, including
        // a failed or cancelled request made after an earlier unlock.
        if (m_IsFullgamePurchased)
            Application.LoadLevel("mainMenu");
	}

	//Only application for Android (need to restart game upon connecting to Google Play Service).
	public bool OnRestoreProduct(RequestId requestId, string productId, bool hasNext, string extraMessage)
	{
		if (productId!=null && string.Equals(productId, ProductID, StringComparison.OrdinalIgnoreCase))
		{
			m_Status = "Purchase restored.";
			if (extraMessage != null)
			{
				m_Status += "\nDetails: " + extraMessage;
			}
			
			// Clearing the request here is what goToLastLevel reads when hasNext is false, so it
			// must stay before that check.
			m_CurrentRequest = RequestId.Empty;
            m_IsFullgamePurchased = true; //successfuly restored from Google Play Service, unlock full game.
            Singleton<SaveManager>.Instance.WP8Unlocked = true;
            Singleton<SaveManager>.Instance.SaveStoreCache();
		}
				
		// hasNext false marks the last restore record, so the loading screen is hidden only here
		// and below.
		if(!hasNext)
		{
			m_Status = "Purchase record not found.";
			if (extraMessage != null)
			{
				m_Status += "\nDetails: " + extraMessage;
			}
            //clear loading screen
            if (Paywall.Instance != null)
            {
                Paywall.Instance.HideLoading();
            }

            // Records whether a matching product was already restored in this callback, which
            // cleared the request above; when it was, the mainMenu reload below is skipped.
            bool goToLastLevel = (m_CurrentRequest == RequestId.Empty);
            m_CurrentRequest = RequestId.Empty;
            if (m_IsFullgamePurchased && !goToLastLevel)
            {
                Application.LoadLevel("mainMenu");
            }
            
		}
        
        if (Paywall.Instance != null)
        {
            Paywall.Instance.HideLoading();
        }
		return true;
	}
	

    public bool OnProductDetails(RequestId requestId, string productId, IProductDetails details, bool hasNext, string extraMessage)
	{
		if (productId != null && string.Equals(productId, ProductID, StringComparison.OrdinalIgnoreCase))
		{
			m_Status = "Found product info.";
			m_CurrentRequest = RequestId.Empty;
            m_ProductDetails = details;
            
            if(!hasNext && Paywall.Instance != null)
            {
                Paywall.Instance.HideLoading();
            }

			// Returning false once the configured product is found; every other path returns true.
			return false;
		}

		if(!hasNext)
		{
			m_Status = "Product info not found.";
			m_CurrentRequest = RequestId.Empty;
            
            //clear loading screen
            if (Paywall.Instance != null)
            {
                Paywall.Instance.HideLoading();
            }
		}
		return true;
	}
}
