using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using Legacy.Wellezo.Zdk;
using Wellezo.Zdk.Services.Common;

/// <summary>
/// The client of the cloud blob storage. A blob is saved only when the client's CAS (the tag of
/// the version it last saw) matches the stored one, so two devices cannot overwrite each other
/// unseen. The storage service (Storage) keeps the blobs per player and blob type. Responses have the
/// service's form:
/// { blobType: { playerId: { "value": { "data": { "blob": text } }, "status_code": code } } }.
/// </summary>
public class MobileStorageManager
{
	private static MobileStorageManager instance;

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
		string cas;
		string content = Storage.Get(blobType, playerId, out cas);
		if (content == null)
		{
			onSuccess(new List<string> { playerId }, Response(blobType, playerId, null, WellezoConstants.StorageStatusCodeFailure));
			return;
		}
		RecordCAS(playerId, blobType, cas);
		onSuccess(new List<string> { playerId }, Response(blobType, playerId, content, WellezoConstants.StorageStatusCodeSuccess));
	}

	public void SaveBlob(string blobType, string content, string playerId, MobileStorageOpSuccessHandler onSuccess, MobileStorageOpErrorHandler onError,
		Dictionary<string, string> headers, int retries)
	{
		if (!IsInitialized)
		{
			onError(WellezoConstants.StorageStatusCodeFailureAuth, "no player signed in");
			return;
		}
		string cas = GetCAS(playerId, blobType);
		if (!Storage.Save(blobType, content, playerId, ref cas))
		{
			onSuccess(new List<string> { playerId }, Response(blobType, playerId, null, WellezoConstants.StorageStatusCodeFailure));
			return;
		}
		RecordCAS(playerId, blobType, cas);
		onSuccess(new List<string> { playerId }, Response(blobType, playerId, null, WellezoConstants.StorageStatusCodeSuccess));
	}

	/// <summary>Adds the lines to the end of the player's append blob.</summary>
	public void SaveAppendBlob(string blobName, string lines, string playerId, MobileStorageOpSuccessHandler onSuccess, MobileStorageOpErrorHandler onError)
	{
		if (!IsInitialized)
		{
			onError(WellezoConstants.StorageStatusCodeFailureAuth, "no player signed in");
			return;
		}
		Storage.Append(blobName, lines, playerId);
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
