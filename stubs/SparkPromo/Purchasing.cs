// Stand-in for the SparkPromo SDK (store and promotion service), namespace
// SparkPromo.Bridge.Purchasing: request ids, purchase results, product details and the MockStore.
// Here no store account exists: purchases end unpaid and restores find no record, unless a test calls
// StoreStandIn.AnswerPaidForTests.
using System;
using SparkPromo.Bridge.API;

namespace SparkPromo.Bridge.Purchasing
{
	public enum PurchaseRequestState { Purchased, AlreadyOwned, Failed, Cancelled }

	public struct RequestId
	{
		private static int s_Last;
		private int m_Value;

		public static readonly RequestId Empty = new RequestId();

		internal static RequestId Next() {
			RequestId id = new RequestId();
			id.m_Value = ++s_Last;
			return id;
		}

		public static bool operator ==(RequestId a, RequestId b) { return a.m_Value == b.m_Value; }
		public static bool operator !=(RequestId a, RequestId b) { return a.m_Value != b.m_Value; }
		public override bool Equals(object o) { return o is RequestId && ((RequestId)o).m_Value == m_Value; }
		public override int GetHashCode() { return m_Value; }
		public override string ToString() { return m_Value == 0 ? "(no request)" : "request " + m_Value; }
	}

	public interface IProductDetails
	{
		string ProductId { get; }
		string Title { get; }
		string Description { get; }
		string PriceString { get; }
		float Price { get; }
		string CurrencyUnit { get; }
		DateTime? PurchaseDate { get; }
		string Token { get; }
	}

	/// <summary>A store for trying the purchase screens; answers as the client's store does.</summary>
	public class MockStore : IStore
	{
		private StandIn.Store m_Store = new StandIn.Store("MockStore");

		public MockStore() {
		}

		public RequestId Purchase(string productId) { return m_Store.Purchase(productId); }
		public RequestId RestorePurchases() { return m_Store.RestorePurchases(); }
		public RequestId GetProductDetails(string productId) { return m_Store.GetProductDetails(productId); }
		public void DispatchEvents(IStoreEventHandler handler) { m_Store.DispatchEvents(handler); }
	}

	/// <summary>For tests only: nothing in the game or the start program calls this.</summary>
	public static class StoreStandIn
	{
		internal static string s_PaidProductId;
		internal static PurchaseRequestState s_PaidState = PurchaseRequestState.Failed;

		/// <summary>From now on the account owns productId: a purchase of it finishes with state
		/// (Purchased or AlreadyOwned) and a restore reports it. A null productId goes back to answering
		/// unpaid.</summary>
		public static void AnswerPaidForTests(string productId, PurchaseRequestState state) {
			s_PaidProductId = productId;
			s_PaidState = productId == null ? PurchaseRequestState.Failed : state;
		}
	}
}
