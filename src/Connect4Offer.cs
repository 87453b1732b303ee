using System;
using System.Collections.Generic;

/// <summary>
/// One order of a Connect 4 board: an amount of an item, paid for in points, coins and xp.
/// Handing it in fulfils it; offers in a solved line become complete.
/// </summary>
public class Connect4Offer
{
	public static event Action<Connect4Offer> OfferUpdated;
	public static event Action<Connect4Offer> OfferHot;

	private readonly ProtoConnect4Offer _data;
	private Connect4OfferState _state;
	private bool _isHot;

	public Connect4Offer(ProtoConnect4Offer data)
	{
		_data = data;
		_state = data.initialState;
	}

	public string ItemId
	{
		get { return _data.item; }
	}

	public ProtoInventoryItem Item
	{
		get { return SVProtoDatabase.GetDataByTypeAndId<ProtoInventoryItem>(_data.item); }
	}

	public int Amount
	{
		get { return _data.amount; }
	}

	public int Points
	{
		get { return _data.points; }
	}

	public int Coins
	{
		get { return _data.coins; }
	}

	public int XP
	{
		get { return _data.xp; }
	}

	public bool IsJackpot
	{
		get { return _data.isJackpot; }
	}

	/// <summary>
	/// A jackpot stays hidden until the rest of the board is done.
	/// </summary>
	public bool Hidden { get; set; }

	/// <summary>
	/// Set for the offers of a line just solved, for the board to celebrate them.
	/// </summary>
	public bool ShowWinFX { get; set; }

	public bool IsDone
	{
		get { return _state == Connect4OfferState.Fulfilled || _state == Connect4OfferState.Complete; }
	}

	public Connect4OfferState State
	{
		get { return _state; }
		set
		{
			if (_state != value)
			{
				_state = value;
				if (OfferUpdated != null)
				{
					OfferUpdated(this);
				}
			}
		}
	}

	/// <summary>
	/// Hot: handing this offer in would solve a line.
	/// </summary>
	public bool IsHot
	{
		get { return _isHot; }
		set
		{
			if (_isHot != value)
			{
				_isHot = value;
				if (value && OfferHot != null)
				{
					OfferHot(this);
				}
			}
		}
	}

	public BlobSaveDictionary GetBlobDataToSave()
	{
		BlobSaveDictionary data = new BlobSaveDictionary();
		data.Add("s", (int)_state);
		data.Add("h", Hidden);
		return data;
	}

	public void RestoreFromBlobData(Dictionary<string, object> data)
	{
		if (data != null)
		{
			_state = (Connect4OfferState)data.GetOrDefault("s", (int)_state);
			Hidden = data.GetOrDefault("h", Hidden);
		}
	}
}
