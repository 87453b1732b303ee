// Stands in for the maker's in-app purchase SDK transaction types (Wellezo.Payments.IAP): one
// purchase of one product, its state and error, and the event arguments that carry it.
using System;
using System.Collections.Generic;

namespace Wellezo.Payments.IAP
{
	public enum InAppPurchaseStatus
	{
		Unknown,
		Success,
		InitializationError
	}

	public class OnReadyEventArgs : EventArgs
	{
		public OnReadyEventArgs(InAppPurchaseStatus status)
		{
			Status = status;
		}

		public InAppPurchaseStatus Status { get; private set; }
	}

	public class Transaction
	{
		public enum TransactionState
		{
			Pending,
			PendingApproval,
			Completed,
			Failed,
			Cancelled
		}

		public enum TransactionError
		{
			None,
			NotInitialized,
			RiskScreenFailed,
			StoreUnavailable
		}

		public Transaction(InAppPurchaserBase inAppPurchaser, string productId, PurchasableItem purchasableItem, string requestId)
		{
			InAppPurchaser = inAppPurchaser;
			ProductId = productId;
			PurchasableItem = purchasableItem;
			RequestId = requestId;
			TransactionId = Guid.NewGuid().ToString("N");
			State = TransactionState.Pending;
		}

		public InAppPurchaserBase InAppPurchaser { get; private set; }
		public string ProductId { get; set; }
		public PurchasableItem PurchasableItem { get; private set; }
		public string RequestId { get; set; }
		public string TransactionId { get; private set; }
		public string ReceiptData { get; set; }
		public Dictionary<string, object> Metadata { get; set; }
		public TransactionState State { get; set; }
		public TransactionError Error { get; set; }
		public InAppPurchaseStatus Status { get; set; }
		public string ErrorMessage { get; set; }
	}

	// A Google Play transaction, which carries the store's signature of its receipt.
	public class GooglePlayTransaction : Transaction
	{
		public GooglePlayTransaction(InAppPurchaserBase inAppPurchaser, string productId, PurchasableItem purchasableItem, string requestId, string signature)
			: base(inAppPurchaser, productId, purchasableItem, requestId)
		{
			Signature = signature;
		}

		public string Signature { get; private set; }
	}

	public class TransactionEventArgs : EventArgs
	{
		public TransactionEventArgs(Transaction transaction)
		{
			Transaction = transaction;
		}

		public Transaction Transaction { get; private set; }
	}

	public class PurchaseRestoredEventArgs : EventArgs
	{
		readonly bool status;

		// status: whether the restore went through.
		public PurchaseRestoredEventArgs(bool status)
		{
			this.status = status;
		}
	}

	// A purchase asked for by product id, with the game's own data attached.
	public class PurchaseRequest
	{
		public static PurchaseRequest CreateRequest(string productId, Dictionary<string, object> metadata)
		{
			return new PurchaseRequest { ProductId = productId, Metadata = metadata, RequestId = Guid.NewGuid().ToString("N") };
		}

		public string ProductId { get; private set; }
		public Dictionary<string, object> Metadata { get; private set; }
		public string RequestId { get; private set; }
		public PurchasableItem PurchasableItem { get; set; }
		public DateTime StartTime { get; set; }

		// A purchase that failed is not taken up again.
		public bool Failed { get; set; }

		// A request older than a day is not taken up again.
		public bool HasExpired()
		{
			return DateTime.Now - StartTime > TimeSpan.FromDays(1);
		}
	}
}
