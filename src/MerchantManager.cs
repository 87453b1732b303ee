using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Knows every merchant on the farm by id: the merchant components register with it, it answers
/// for their boards (the lighthouse's too) and whether a merchant is open, and it keeps all boards
/// in the player's blob under their merchant ids.
/// </summary>
public class MerchantManager : MonoBehaviour, IUserBlobCallbacks2
{
	/// <summary>Where an offer's item comes from; bundle offers ask for several items.</summary>
	public enum SourceType
	{
		crop,
		tree,
		animal,
		craft,
		poi,
		poiCraft,
		bundle
	}

	public static MerchantManager Instance { get; private set; }

	private readonly Dictionary<string, MerchantManagerComponent> _merchants = new Dictionary<string, MerchantManagerComponent>();
	private Dictionary<string, object> _savedBoards = new Dictionary<string, object>();

	private void Awake()
	{
		Instance = this;
	}

	private void Start()
	{
		SVGameManager.Instance.RegisterComponentForUserBlob(this, null);
		SVEngineNotifications.GameDidLoad += OnGameDidLoad;
	}

	// The boards filled when their merchants started, before the game (and the player's level) loaded.
	private void OnGameDidLoad()
	{
		foreach (MerchantManagerComponent merchant in _merchants.Values) merchant.RefreshOffers();
	}

	private void OnDestroy()
	{
		SVEngineNotifications.GameDidLoad -= OnGameDidLoad;
		if (Instance == this)
		{
			Instance = null;
		}
	}

	public void Register(MerchantManagerComponent merchant)
	{
		if (!string.IsNullOrEmpty(merchant.merchantId))
		{
			_merchants[merchant.merchantId] = merchant;
		}
	}

	public void Unregister(MerchantManagerComponent merchant)
	{
		MerchantManagerComponent registered;
		if (!string.IsNullOrEmpty(merchant.merchantId) && _merchants.TryGetValue(merchant.merchantId, out registered) && registered == merchant)
		{
			_merchants.Remove(merchant.merchantId);
		}
	}

	/// <summary>The saved board of a merchant, for it to restore when it starts; null if none.</summary>
	public Dictionary<string, object> GetSavedBoard(string merchantId)
	{
		return _savedBoards.GetDictionary(merchantId);
	}

	public MerchantManagerComponent GetMerchant(string merchantId)
	{
		MerchantManagerComponent merchant;
		_merchants.TryGetValue(merchantId ?? string.Empty, out merchant);
		return merchant;
	}

	/// <summary>The offers on the board of the lighthouse merchant with the given id.</summary>
	public List<MerchantOffer> GetLighthouseOffers(string merchantId)
	{
		MerchantManagerComponent merchant = GetMerchant(merchantId);
		return (merchant == null) ? null : merchant.GetOffers();
	}

	/// <summary>Expression function: whether the merchant named by the argument is open.</summary>
	public static object IsMerchantOpen(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("IsMerchantOpen", args, new string[] { "merchant_id" });
		ProtoMerchant merchant = SVProtoDatabase.GetDataByTypeAndId<ProtoMerchant>((string)args[0]);
		return merchant != null && merchant.openExpression.EvaluateOrDefault(true);
	}

	public BlobSaveDictionary GetBlobDataToSave()
	{
		BlobSaveDictionary boards = new BlobSaveDictionary();
		foreach (KeyValuePair<string, MerchantManagerComponent> kvp in _merchants)
		{
			boards.Add(kvp.Key, kvp.Value.GetBlobDataToSave());
		}
		return new BlobSaveDictionary()
		{
			{ "boards", boards },
		};
	}

	public void RestoreFromBlobData(Dictionary<string, object> membersAndValues)
	{
		_savedBoards = membersAndValues.GetDictionary("boards") ?? new Dictionary<string, object>();
		foreach (KeyValuePair<string, MerchantManagerComponent> kvp in _merchants)
		{
			Dictionary<string, object> saved = _savedBoards.GetDictionary(kvp.Key);
			if (saved != null)
			{
				kvp.Value.RestoreFromBlobData(saved);
			}
		}
	}
}
