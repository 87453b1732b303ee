// Stands in for the maker's install/user-acquisition tracker (Wellezo.Metrics.UserAcquisition):
// purchases reported to the install-attribution partner are kept in memory; nothing is sent.
using System.Collections.Generic;

namespace Wellezo.Metrics.UserAcquisition
{
	public class TransactionInfo
	{
		public TransactionInfo(string transactionId, string receipt, string signature)
		{
			TransactionId = transactionId;
			Receipt = receipt;
			Signature = signature;
		}

		public string TransactionId { get; private set; }
		public string Receipt { get; private set; }
		public string Signature { get; private set; }
	}

	public static class UATrackerInitializer
	{
		static readonly List<TransactionInfo> purchases = new List<TransactionInfo>();

		public static void TrackPurchase(string currency, double price, TransactionInfo transaction)
		{
			purchases.Add(transaction);
		}
	}
}
