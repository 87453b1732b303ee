/*
 * Keeps a local log of currency transactions and sends it to a storage service after each
 * successful cloud sync. AddCurrencyTransaction appends one encoded line to a static list and
 * raises a flag. A coroutine started in Start checks that flag every second and writes the whole
 * list to disk as a JSON array, which Start reloads on the next run. UploadBlob sends a snapshot
 * of the list, and only on success trims the sent entries and rewrites the file.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Collections;
using System.Text;

using Legacy.Wellezo.Zdk;

public class CurrencyTransactionsBlobManager : MonoBehaviour
{
	static List<string> currencyTransactionsBlobList = new List<string>(0);
	private const string kLogGroup = "CurrencyTransactionsBlobManager";

	readonly static string blobFileName = "currency_transaction";
	/// <summary>
	/// True while a SaveAppendBlob request is outstanding, so a second sync cannot send the same
	/// entries twice.
	/// </summary>
	bool uploading = false;
	static SVBlobIO currencyTransactionsBlobIO;
	private SVGameManager gameManager;
	/// <summary>
	/// Set by every AddCurrencyTransaction and cleared by the coroutine, so several transactions
	/// within one second cost a single disk write.
	/// </summary>
	private static bool requestSaveBlob = false;
	
	static StringBuilder _stringBuilder = new StringBuilder();
	readonly static string blobName = "currency_log";

	public void Awake()
	{
		currencyTransactionsBlobIO = new SVBlobIO(blobFileName, false);

	}

	public void Start()
	{
		gameManager = SVGameManager.Instance;
		if (gameManager != null)
		{
			gameManager.CloudSyncUploadedSuccessfully += UploadBlob;
		}

		// Cleared first because the list is static and may still hold entries from an earlier
		// instance.
		currencyTransactionsBlobList.Clear();
		currencyTransactionsBlobIO.ReadContentsFromLocalStorageImmediate(true);
		if (currencyTransactionsBlobIO.Contents != null)
		{
			List<System.Object> list = (List<System.Object>)Legacy.Wellezo.Zdk.ZMiniJSON.Json.Deserialize(currencyTransactionsBlobIO.Contents);

			if (list != null)
			{
				foreach (string transaction in list)
				{
					currencyTransactionsBlobList.Add(transaction);
				}
			}
		}
		StartCoroutine(PeriodicSaveBlob());
	}
	
	void OnDestroy()
	{
		if (gameManager != null)
		{
			gameManager.CloudSyncUploadedSuccessfully -= UploadBlob;
		}		
	}

	private IEnumerator PeriodicSaveBlob()
	{
		while (true)
		{
			if (requestSaveBlob)
			{
				WriteBlobToDisk();
				requestSaveBlob = false;	
			}

			yield return new WaitForSeconds(1.0f);		
		}
	}


	public static void AddCurrencyTransaction(string reason, string currency, int amount, string itemDescription = null)
	{
		Dictionary<string, string> fields = new Dictionary<string, string>();
		
		fields.Add("reason", reason);
		fields.Add("currency", currency);
		fields.Add("amount", WellezoConvert.ToStringInvariant(amount));
		fields.Add("created_time", WellezoConvert.ToStringInvariant(SVTime.CurrentUnix()));
		fields.Add("id", SVSystemInfo.deviceUniqueIdentifier);
		fields.Add("itemDescription", itemDescription);

		if (InventoryHelper.Currency != null)
		{
			fields.Add("total", InventoryHelper.Currency.GetCount(currency).ToString());
		}

		StringBuilder sb = new StringBuilder();
		foreach (KeyValuePair<string, string> pair in fields)
		{
			// Each field becomes key:value; so reason "buy" yields "reason:buy;", and a null
			// itemDescription leaves an empty value.
			sb.Append(pair.Key + ":" + pair.Value + ";");
		}
		currencyTransactionsBlobList.Add(WellezoConvert.ToStringInvariant(sb));

		requestSaveBlob = true;
	}

	static void WriteBlobToDisk()
	{
		string contents = Legacy.Wellezo.Zdk.ZMiniJSON.Json.Serialize(currencyTransactionsBlobList);

		// Consistency with the existing persistent data blob manager, who creates a blob to save, and relies on VoicesOfGlory.cs to save to disk.
		currencyTransactionsBlobIO.Contents = contents;
		currencyTransactionsBlobIO.CompressedContents = null;
		currencyTransactionsBlobIO.WriteContentsToLocalStorageImmediate();

	}

	public void UploadBlob()
	{

		if (uploading)
		{
			return;
		}

		// Captured now so the success callback removes only what was sent: 5 sent and 2 added
		// during the request leaves those 2 queued.
		int uploadCount = currencyTransactionsBlobList.Count;
		if (uploadCount <= 0)
		{
			return;
		}
		uploading = true;

		_stringBuilder.Length = 0;
		_stringBuilder.Capacity = 0;

		//preprocessing of currencytransactionbloblist
		foreach (string list_item in currencyTransactionsBlobList)
		{
			// Each entry is JSON-encoded as a quoted string followed by a comma, the last one
			// included, so two entries give "a","b",.
			_stringBuilder.Append(Legacy.Wellezo.Zdk.ZMiniJSON.Json.Serialize(list_item) + ",");
		}

		string lines = WellezoConvert.ToStringInvariant(_stringBuilder);

		MobileStorageOpSuccessHandler successCallback = delegate (List<string> targetZids, Dictionary<string, object> blobData) 
		{
			currencyTransactionsBlobList.RemoveRange(0, uploadCount);
			WriteBlobToDisk();	//only do this after successful save request
			uploading = false;
		};
		
		MobileStorageManager.Instance.SaveAppendBlob(blobName, lines, WellezoConvert.ToStringInvariant(SVGameManager.PlayerID), successCallback, SaveRequestsErrorCallback);
	}
		
	private void SaveRequestsErrorCallback(string statusCode, string statusDetail)
	{
		// Only the guard is cleared; the entries stay in the list and go out with the next sync.
		uploading = false;
	}
}
