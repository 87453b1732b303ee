using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using Legacy.Wellezo.Zdk;

/// <summary>
/// The client of the cloud blob storage. A blob is saved only when the client's CAS (the tag of
/// the version it last saw) matches the stored one, so two devices cannot overwrite each other
/// unseen. The storage service is an in-memory stand-in that keeps what was saved for this run, per
/// player and blob type; StoreBlob puts a blob there as another device of the player (or a friend's
/// device) uploads it, so a caller or a test can set up a save made elsewhere. Responses have the
/// service's form:
/// { blobType: { playerId: { "value": { "data": { "blob": text } }, "status_code": code } } }.
/// </summary>
public class MobileStorageManager
{
	private class StoredBlob
	{
		public string Content;
		public string Cas;
	}

	private static MobileStorageManager instance;

	private readonly Dictionary<string, StoredBlob> service = new Dictionary<string, StoredBlob>();
	private readonly Dictionary<string, StringBuilder> appendBlobs = new Dictionary<string, StringBuilder>();
	private readonly Dictionary<string, string> clientCas = new Dictionary<string, string>();

	public static MobileStorageManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new MobileStorageManager();
			}
			return instance;
		}
	}

	/// <summary>Storage calls need a signed-in player.</summary>
	public bool IsInitialized
	{
		get { return SVGameManager.PlayerID != 0; }
	}

	public static string Md5Sum(string text)
	{
		using (MD5 md5 = MD5.Create())
		{
			byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(text ?? string.Empty));
			StringBuilder hex = new StringBuilder(hash.Length * 2);
			foreach (byte b in hash)
			{
				hex.Append(b.ToString("x2"));
			}
			return hex.ToString();
		}
	}

	public string GetCAS(string playerId, string blobType)
	{
		string cas;
		return clientCas.TryGetValue(Key(playerId, blobType), out cas) ? cas : string.Empty;
	}

	public void RecordCAS(string playerId, string blobType, string cas)
	{
		clientCas[Key(playerId, blobType)] = cas ?? string.Empty;
	}

	public void GetBlob(string blobType, string playerId, MobileStorageOpSuccessHandler onSuccess, MobileStorageOpErrorHandler onError)
	{
		if (!IsInitialized)
		{
			onError(WellezoConstants.StorageStatusCodeFailureAuth, "no player signed in");
			return;
		}
		StoredBlob stored;
		if (!service.TryGetValue(Key(playerId, blobType), out stored))
		{
			onSuccess(new List<string> { playerId }, Response(blobType, playerId, null, WellezoConstants.StorageStatusCodeFailure));
			return;
		}
		RecordCAS(playerId, blobType, stored.Cas);
		onSuccess(new List<string> { playerId }, Response(blobType, playerId, stored.Content, WellezoConstants.StorageStatusCodeSuccess));
	}

	public void SaveBlob(string blobType, string content, string playerId, MobileStorageOpSuccessHandler onSuccess, MobileStorageOpErrorHandler onError,
		Dictionary<string, string> headers, int retries)
	{
		if (!IsInitialized)
		{
			onError(WellezoConstants.StorageStatusCodeFailureAuth, "no player signed in");
			return;
		}
		string key = Key(playerId, blobType);
		StoredBlob stored;
		string storedCas = service.TryGetValue(key, out stored) ? stored.Cas : string.Empty;
		if (storedCas != GetCAS(playerId, blobType))
		{
			onSuccess(new List<string> { playerId }, Response(blobType, playerId, null, WellezoConstants.StorageStatusCodeFailure));
			return;
		}
		stored = new StoredBlob { Content = content, Cas = Md5Sum(content + storedCas) };
		service[key] = stored;
		RecordCAS(playerId, blobType, stored.Cas);
		onSuccess(new List<string> { playerId }, Response(blobType, playerId, null, WellezoConstants.StorageStatusCodeSuccess));
	}

	/// <summary>
	/// Keeps content (a blob as this client uploads it: the saved game compressed, in base64) as the
	/// player's stored blob, uploaded from another device: it gets a new CAS, and this client's is
	/// left as it was.
	/// </summary>
	public void StoreBlob(string blobType, string content, string playerId)
	{
		service[Key(playerId, blobType)] = new StoredBlob { Content = content, Cas = System.Guid.NewGuid().ToString("N") };
	}

	/// <summary>Adds the lines to the end of the player's append blob.</summary>
	public void SaveAppendBlob(string blobName, string lines, string playerId, MobileStorageOpSuccessHandler onSuccess, MobileStorageOpErrorHandler onError)
	{
		if (!IsInitialized)
		{
			onError(WellezoConstants.StorageStatusCodeFailureAuth, "no player signed in");
			return;
		}
		string key = Key(playerId, blobName);
		StringBuilder blob;
		if (!appendBlobs.TryGetValue(key, out blob))
		{
			blob = new StringBuilder();
			appendBlobs.Add(key, blob);
		}
		blob.Append(lines);
		onSuccess(new List<string> { playerId }, Response(blobName, playerId, null, WellezoConstants.StorageStatusCodeSuccess));
	}

	private static Dictionary<string, object> Response(string blobType, string playerId, string blob, string statusCode)
	{
		Dictionary<string, object> player = new Dictionary<string, object>();
		player["status_code"] = statusCode;
		if (blob != null)
		{
			player["value"] = new Dictionary<string, object> { { "data", new Dictionary<string, object> { { "blob", blob } } } };
		}
		return new Dictionary<string, object> { { blobType, new Dictionary<string, object> { { playerId, player } } } };
	}

	private static string Key(string playerId, string blobType)
	{
		return playerId + "/" + blobType;
	}
}
