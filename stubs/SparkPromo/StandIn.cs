// Stand-in for the SparkPromo SDK (store and promotion service): the workings behind the bridge, as a
// phone with no store account and nothing to show. Pages close as soon as they are updated or drawn,
// the store answers unpaid, product details hold only the id asked for. Everything is logged.
using System;
using System.Collections.Generic;
using System.IO;
using SparkPromo.Bridge.API;
using SparkPromo.Bridge.API.Internal;
using SparkPromo.Bridge.Purchasing;

namespace SparkPromo.Bridge.StandIn
{
	internal static class Log
	{
		public static void Write(string message) {
			UnityEngine.Debug.Log("SparkPromo stand-in: " + message);
		}
	}

	internal class Client : IClient
	{
		private IUnityRenderer m_Renderer;
		private bool m_Initialized;
		private List<Page> m_Pages = new List<Page>();
		private Store m_Store;
		private Subscription m_Newsletter = new Subscription("newsletter");
		private Subscription m_TellAFriend = new Subscription("tell a friend");
		private Rating m_Rating = new Rating();
		private Reporting m_Reporting = new Reporting();
		private StoreInfo m_StoreInfo = new StoreInfo();

		public bool Initialize(IUnityRenderer renderer, string gameId, string langId, string dataDirectory, string cacheDirectory, string assetsDirectory) {
			if (m_Initialized) {
				throw new InvalidOperationException("SparkPromo client is already initialized.");
			}
			if (renderer == null || string.IsNullOrEmpty(gameId)) {
				Log.Write("not started: no renderer or no game id");
				return false;
			}
			if (!string.IsNullOrEmpty(dataDirectory)) {
				Directory.CreateDirectory(dataDirectory);
			}
			if (!string.IsNullOrEmpty(cacheDirectory)) {
				Directory.CreateDirectory(cacheDirectory);
			}
			m_Renderer = renderer;
			m_Store = new Store("store");
			m_Initialized = true;
			Log.Write("started for game " + gameId + ", language " + langId + "; no store account and no pages to show on this device");
			return true;
		}

		public void Dispose() {
			foreach (Page page in m_Pages.ToArray()) {
				page.Dispose();
			}
			m_Pages.Clear();
			m_Renderer = null;
			m_Initialized = false;
			Log.Write("stopped");
		}

		public IUI CreateDashboard() {
			return CreatePage("landing page");
		}

		public IUI CreateMoreGames() {
			return CreatePage("more games page");
		}

		private IUI CreatePage(string name) {
			if (!m_Initialized) {
				return null;
			}
			Page page = new Page(this, name);
			m_Pages.Add(page);
			Log.Write("opens the " + name);
			return page;
		}

		internal void Forget(Page page) {
			m_Pages.Remove(page);
		}

		public void Pause() {
		}

		public void Resume() {
		}

		/// <summary>Open pages have nothing to show: each reports closed on the first update.</summary>
		public void Update() {
			foreach (Page page in m_Pages.ToArray()) {
				page.ReportClosed();
			}
		}

		public void BeginScene() {
			if (m_Renderer != null) {
				m_Renderer.BeginScene();
			}
		}

		public void EndScene() {
			if (m_Renderer != null) {
				m_Renderer.EndScene();
			}
		}

		public ISubscription Newsletter { get { return m_Newsletter; } }
		public ISubscription TellAFriend { get { return m_TellAFriend; } }
		public IRating Rating { get { return m_Rating; } }
		public IReporting Reporting { get { return m_Reporting; } }
		public IStore Store { get { return m_Store; } }
		public IStoreInfo StoreInfo { get { return m_StoreInfo; } }
	}

	/// <summary>A page with nothing to show: on its first update or draw it closes through the handler
	/// the game set, as its close button would ("ui.button.close"), then reports it is dismissed.</summary>
	internal class Page : IUI
	{
		private Client m_Client;
		private string m_Name;
		private bool m_Closed;
		private bool m_Disposed;

		public Page(Client client, string name) {
			m_Client = client;
			m_Name = name;
		}

		public IUIEventHandler EventHandler { get; set; }

		public void Render() {
			ReportClosed();
		}

		public void OnPointerMove(int x, int y) {
		}

		public void OnPointer(int x, int y, Button button, ButtonState state, PointerSource source) {
		}

		public void Dispose() {
			if (m_Disposed) {
				return;
			}
			m_Disposed = true;
			m_Client.Forget(this);
		}

		internal void ReportClosed() {
			if (m_Closed || m_Disposed || EventHandler == null) {
				return;
			}
			m_Closed = true;
			Log.Write("the " + m_Name + " has nothing to show and closes");
			EventHandler.OnButtonPressed("ui.button.close");
			if (!m_Disposed && EventHandler != null) {
				EventHandler.OnDismiss();
			}
		}
	}

	internal class Subscription : ISubscription
	{
		private string m_Name;

		public Subscription(string name) {
			m_Name = name;
		}

		public void Send() {
			Log.Write(m_Name + " opens: nothing to show, closed");
		}
	}

	internal class Rating : IRating
	{
		public void Rate() {
			Log.Write("rating page opens: no store on this device, closed");
		}

		public void ShowRatePrompt() {
			Log.Write("rate prompt: nothing to show, dismissed");
		}
	}

	internal class Reporting : IReporting
	{
	}

	internal class StoreInfo : IStoreInfo
	{
		/// <summary>No offer is known here.</summary>
		public int PriceDrop { get { return 0; } }
	}

	internal class ProductDetails : IProductDetails
	{
		private string m_ProductId;

		public ProductDetails(string productId) {
			m_ProductId = productId;
		}

		public string ProductId { get { return m_ProductId; } }
		public string Title { get { return null; } }
		public string Description { get { return null; } }
		public string PriceString { get { return null; } }
		public float Price { get { return 0f; } }
		public string CurrencyUnit { get { return null; } }
		public DateTime? PurchaseDate { get { return null; } }
		public string Token { get { return null; } }
	}

	/// <summary>Queues each request's result and hands it over on the next DispatchEvents.</summary>
	internal class Store : IStore
	{
		private enum Kind { Purchase, Restore, Details }

		private class StoreEvent
		{
			public Kind Kind;
			public RequestId Id;
			public string ProductId;
			public PurchaseRequestState State;
			public IProductDetails Details;
			public bool HasNext;
			public string Message;
		}

		private string m_Name;
		private Queue<StoreEvent> m_Events = new Queue<StoreEvent>();

		public Store(string name) {
			m_Name = name;
		}

		private static bool IsOwned(string productId) {
			return StoreStandIn.s_PaidProductId != null && productId == StoreStandIn.s_PaidProductId;
		}

		public RequestId Purchase(string productId) {
			if (string.IsNullOrEmpty(productId)) {
				Log.Write(m_Name + ": purchase without a product id not started");
				return RequestId.Empty;
			}
			StoreEvent e = new StoreEvent();
			e.Kind = Kind.Purchase;
			e.Id = RequestId.Next();
			e.ProductId = productId;
			if (IsOwned(productId)) {
				e.State = StoreStandIn.s_PaidState;
				e.Message = "answered paid for a test";
			}
			else {
				e.State = PurchaseRequestState.Failed;
				e.Message = "no store account on this device";
			}
			m_Events.Enqueue(e);
			Log.Write(m_Name + ": purchase of " + productId + " (" + e.Id + ") finishes " + e.State + ": " + e.Message);
			return e.Id;
		}

		public RequestId RestorePurchases() {
			StoreEvent e = new StoreEvent();
			e.Kind = Kind.Restore;
			e.Id = RequestId.Next();
			e.HasNext = false;
			if (StoreStandIn.s_PaidProductId != null) {
				e.ProductId = StoreStandIn.s_PaidProductId;
				e.Message = "answered paid for a test";
				Log.Write(m_Name + ": restore (" + e.Id + ") finds " + e.ProductId + ", " + e.Message);
			}
			else {
				e.Message = "no store account on this device";
				Log.Write(m_Name + ": restore (" + e.Id + ") finds no purchase: " + e.Message);
			}
			m_Events.Enqueue(e);
			return e.Id;
		}

		public RequestId GetProductDetails(string productId) {
			if (string.IsNullOrEmpty(productId)) {
				Log.Write(m_Name + ": product details without a product id not started");
				return RequestId.Empty;
			}
			StoreEvent e = new StoreEvent();
			e.Kind = Kind.Details;
			e.Id = RequestId.Next();
			e.ProductId = productId;
			e.Details = new ProductDetails(productId);
			e.HasNext = false;
			m_Events.Enqueue(e);
			Log.Write(m_Name + ": product details of " + productId + " (" + e.Id + "): id only, no price");
			return e.Id;
		}

		/// <summary>Hands over the results queued before this call; a false answer drops the rest of that
		/// request's records.</summary>
		public void DispatchEvents(IStoreEventHandler handler) {
			if (handler == null) {
				return;
			}
			int count = m_Events.Count;
			RequestId dropped = RequestId.Empty;
			for (int i = 0; i < count; ++i) {
				StoreEvent e = m_Events.Dequeue();
				if (dropped != RequestId.Empty && e.Id == dropped) {
					continue;
				}
				bool more = true;
				switch (e.Kind) {
				case Kind.Purchase:
					handler.OnPurchaseFinished(e.Id, e.ProductId, e.State, e.Message);
					break;
				case Kind.Restore:
					more = handler.OnRestoreProduct(e.Id, e.ProductId, e.HasNext, e.Message);
					break;
				case Kind.Details:
					more = handler.OnProductDetails(e.Id, e.ProductId, e.Details, e.HasNext, e.Message);
					break;
				}
				if (!more) {
					dropped = e.Id;
				}
			}
		}
	}
}
