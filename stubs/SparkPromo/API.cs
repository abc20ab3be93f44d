// Stand-in for the SparkPromo SDK (store and promotion service), namespace SparkPromo.Bridge.API: the
// pages (IUI) with their input and events, the newsletter, rating, reporting and store interfaces.
using System;
using SparkPromo.Bridge.Purchasing;

namespace SparkPromo.Bridge.API
{
	public enum Button { Left, Right, Middle }
	public enum ButtonState { Down, Up }
	public enum PointerSource { Mouse, Touch }

	/// <summary>Blend modes the client asks the renderer for, by number (0, 1, 2).</summary>
	public enum BlendMode { Default, Addative, Transparency }

	/// <summary>Receives what happens on a page. Button ids: "crosspromo.button.tile", "ui.button.close".</summary>
	public interface IUIEventHandler
	{
		void OnDismiss();
		void OnButtonPressed(string id);
	}

	/// <summary>A page of the service (landing page, more games).</summary>
	public interface IUI : IDisposable
	{
		IUIEventHandler EventHandler { get; set; }
		void Render();
		void OnPointerMove(int x, int y);
		void OnPointer(int x, int y, Button button, ButtonState state, PointerSource source);
	}

	public interface ISubscription
	{
		void Send();
	}

	public interface IRating
	{
		void Rate();
		void ShowRatePrompt();
	}

	public interface IReporting
	{
	}

	public interface IStoreInfo
	{
		/// <summary>Price reduction now on offer, in percent (0 = none).</summary>
		int PriceDrop { get; }
	}

	/// <summary>Requests start here; their results come back through DispatchEvents.</summary>
	public interface IStore
	{
		/// <summary>RequestId.Empty when the request cannot start.</summary>
		RequestId Purchase(string productId);
		RequestId RestorePurchases();
		RequestId GetProductDetails(string productId);
		/// <summary>Hands the results that arrived since the last call to the handler.</summary>
		void DispatchEvents(IStoreEventHandler handler);
	}

	public interface IStoreEventHandler
	{
		void OnPurchaseFinished(RequestId requestId, string productId, PurchaseRequestState state, string extraMessage);
		/// <summary>One call per restored record; hasNext false on the last. Returning false drops the
		/// request's remaining records.</summary>
		bool OnRestoreProduct(RequestId requestId, string productId, bool hasNext, string extraMessage);
		/// <summary>One call per product; hasNext false on the last. Returning false drops the request's
		/// remaining records.</summary>
		bool OnProductDetails(RequestId requestId, string productId, IProductDetails details, bool hasNext, string extraMessage);
	}
}
