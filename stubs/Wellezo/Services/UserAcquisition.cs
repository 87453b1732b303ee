// Stands in for the maker's install/user-acquisition tracker (Wellezo.Metrics.UserAcquisition):
// purchases reported to the install-attribution partner are kept in memory; nothing is sent.
using System.Collections.Generic;

namespace Wellezo.Metrics.UserAcquisition
{
	public class TransactionInfo
	{
		readonly string transactionId;
		readonly string receipt;
		readonly string signature;

		public TransactionInfo(string transactionId, string receipt, string signature)
		{
			this.transactionId = transactionId;
			this.receipt = receipt;
			this.signature = signature;
		}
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
