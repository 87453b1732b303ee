/*
 * Represents a request for friends or the player's club to supply the item for one orderboard
 * order. Each request travels as a reverse trading offer whose payload is the comma-separated
 * string from Serialize. An instance is either built locally from an order and then posted with
 * Send, or rebuilt from a received TradingOffer by parsing that payload. Fulfill buys the offer
 * and announces it through an append-blob message, Grant pays out the rewards, and Collect claims
 * a fulfilled offer. A static flag shared by all instances stops Fulfill calls from overlapping.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SocialHelpRequest {
	/// <summary>
	/// Set by the offer constructor or by Send. Extend, Cancel, Fulfill and Collect dereference it,
	/// so one of those two must run before them.
	/// </summary>
	private TradingOffer _offer;

	public string _offerId;
	public string _requesterId;
	public string _orderboardId;
	public int _orderIndex;
	public long _expires;
	public SocialHelpRequestType _type;
	public SocialHelpRequestState _state;
	public string _itemId;
	public int _itemQty;
	public int _coinReward;
	public int _xpReward;
	public const string SOCIAL_HELP_REQUEST_FULFILLED = "socialHelpFulfilled";
	/// <summary>
	/// Static, so it is shared across all requests. While one Fulfill waits for its buy response,
	/// every other Fulfill fails at once. Both buy callbacks clear it.
	/// </summary>
	private static bool _waitingForFulfillRequest = false;

	public SocialHelpRequest() {
	}

	public SocialHelpRequest(TradingOffer offer) {
		_offer = offer;
		// _offerId is filled only when the payload carries a tenth field.
		Deserialize(offer._reverseAuctionData);
	}

	public SocialHelpRequest(SocialHelpRequestType type, string orderboardId, int orderIndex) {
		_requesterId = SVGameManager.PlayerIDString;
		_type = type;
		_state = SocialHelpRequestState.Requested;
		_orderboardId = orderboardId;
		_orderIndex = orderIndex;
		_expires = OrderboardManager.Instance.GetExpirationTimestampForWholesale(orderboardId);

		Order order = OrderboardManager.Instance.GetSpecificOrder(orderboardId, orderIndex);

		// Only the first task is used. With no tasks, the item and rewards keep their defaults
		// (null and 0). If several coin or XP rewards exist, the last one wins.
		if (order.Tasks != null && order.Tasks.Count > 0) {
			_itemId = order.Tasks[0].ItemId;
			_itemQty = order.Tasks[0].Quantity;

			foreach (ItemReward rewards in order.Rewards) {
				if (rewards.IsCoin) {
					_coinReward = rewards.Quantity;
				}
				if (rewards.IsXp) {
					_xpReward = rewards.Quantity;
				}
			}
		}

		SocialHelpManager.Instance.Log("Created Request: " + Serialize());
	}

	public bool IsMine() {
		return _requesterId == SVGameManager.PlayerIDString;
	}

	public void Send(Action<bool> callback = null) {
		// The ID is set before Serialize runs so the payload carries it. It hashes the current
		// time, so every Send, including a repost from Extend, gets a new ID.
		_offerId = CreateOfferID();
		// The setting is in minutes and is converted to seconds, e.g. 30 becomes 1800.
		_offer = TradingOffer.CreateReverseOffer(_offerId, _expires, _itemId, _itemQty, Serialize(), false, (int)SVProtoDatabase.GetSetting("JackActiveTimeMinutes") * 60);

		TradingManager.Instance.PostOffer(_offer, true, "quick_trade", (string userZid, List<TradingOffer> tradingOffers) => {
			OnSuccessPostOfferResponse(userZid, tradingOffers);
			if (callback != null)
				callback(true);
		}, (failedOffer, error) => {
			OnFailedPostOfferResponse(failedOffer, error);
			if (callback != null)
				callback(false);
		});
	}

	public void Extend() {
		// Only active offers are reposted. Send starts right after Cancel, without waiting for the
		// cancel response.
		if (_offer.state == TradingOffer.State.ACTIVE) {
			Cancel();
			Send();
		}
	}

	public void Cancel(Action<bool> callback = null) {
		SocialHelpManager.Instance.Log("Cancel Offer: " + Serialize() + " - " + _offer.state);
		TradingManager.Instance.CancelOffer(_offer, (userZid, offers) => {
			SocialHelpManager.Instance.Log("Cancel Success: " + Serialize());

			if (callback != null)
				callback(true);
		}, (failedOffer, error) => {
			SVDebugLog.SplunkLog("SocialHelpManager.Cancel", error.Category, error.ToString());
			SocialHelpManager.Instance.Log("Error: " + error.Message);

			if (callback != null)
				callback(false);
		});
	}

	public void Fulfill(Action callback = null, Action failCallback = null) {
		if (_waitingForFulfillRequest) {
			if (failCallback != null)
				failCallback();
			return;
		}

		_waitingForFulfillRequest = true;

		// The state is marked Fulfilled before the buy response arrives and is not reset on
		// failure.
		_state = SocialHelpRequestState.Fulfilled;
		TradingManager.Instance.service.BuyOffer(_offer,
			(failedOffer, error) => {
				SVDebugLog.SplunkLog("SocialHelpManager.Fulfill", error.Category, error.ToString());
				SocialHelpManager.Instance.Log("Error: " + error.ToString());
				_waitingForFulfillRequest = false;
				if (failCallback != null)
					failCallback();
				return false;
			},
			(userZid, offers) => {
				SocialHelpManager.Instance.Log("Fulfill Success: " + Serialize());

				// The append result is only logged. The caller's callback runs without waiting for
				// it.
				MobileStorageOpSuccessHandler onSocialHelpRequestSuccessCallback = (sentToFriendIDs, blobData) => {
					SocialHelpManager.Instance.Log("Append Fulfill Success: " + Serialize());
				};

				MobileStorageOpErrorHandler onSocialHelpRequestErrorCallback = (statusCode, statusDetail) => {
					SocialHelpManager.Instance.Log(string.Format("Append Fulfill Failure: {0}-{1} : {2}", statusCode, statusDetail, Serialize()));
				};
				Dictionary<string, string> props = new Dictionary<string, string>();
				props[SOCIAL_HELP_REQUEST_FULFILLED] = Serialize();
				FriendAppendBlobManager.Instance.SendMessage(WellezoConvert.ToStringInvariant(SVGameManager.PlayerID), props, onSocialHelpRequestSuccessCallback, onSocialHelpRequestErrorCallback);

				if (callback != null)
					callback();

				// The help-fulfilled event is raised only when the requester is found among the
				// player's friends.
				Friend friend = SocialManager.Instance.GetFriendByPID(WellezoConvert.ToStringInvariant(_requesterId));
				if (friend != null) {
					Order order = OrderboardManager.Instance.GetSpecificOrder(_orderboardId, _orderIndex);
					SocialHelpManager.RaiseHelpFulfilled(friend, _offer, order);
				}

				_waitingForFulfillRequest = false;
			});
	}

	public bool IsCompletable() {
		Dictionary<string, int> ingredients = new Dictionary<string, int>();
		// A single-entry dictionary: completable means holding at least _itemQty of _itemId.
		ingredients[_itemId] = _itemQty;
		return InventoryHelper.Currency.CheckInventory(ingredients);
	}

	public void Grant() {
		Dictionary<string, int> ingredients = new Dictionary<string, int>();
		ingredients[_itemId] = _itemQty;
		// Grant deducts without checking stock first, so IsCompletable is the place for that
		// check. Rewards animate from the screen centre, viewport (0.5, 0.5).
		InventoryHelper.Currency.DeductInventory(ingredients, "SocialHelpRequest");

		Vector3 pos = UICamera.mainCamera.ViewportToWorldPoint(new Vector3(0.5f, 0.5f));
		UIHelper.DooberReward((string)SVProtoDatabase.GetSetting("SoftCostCurrency"), _coinReward, pos, 0, true);
		UIHelper.DooberReward("xp", _xpReward, pos, 0, true);

		GraphManager.RaiseFriendableInteraction(_requesterId, GraphManager.FriendReason.I_HELPED, _itemId);
	}

	public void Collect() {
		SocialHelpManager.Instance.Log("Attempting to Collect: " + Serialize());
		TradingManager.Instance.service.CollectOffer(_offer,
			(userZid, offers) => {
				SocialHelpManager.Instance.Log("Collect Success: " + Serialize());

				// The time is checked when the response arrives. With _expires 1000, a time of
				// 1000 still marks the request collected, while 1001 only logs it as expired.
				if (_expires >= SVTime.CurrentUnix()) {
					SocialHelpManager.Instance.MarkRequestAsCollected(this);

					string helperZid = GetHelperZid();
					// "anon" is what GetHelperZid returns when there is no offer, so no friend
					// interaction is raised then.
					if (helperZid != "anon")
						GraphManager.RaiseFriendableInteraction(GetHelperZid(), GraphManager.FriendReason.HELPED_ME, _itemId);
				} else {
					SocialHelpManager.Instance.Log("Expired: " + _expires);
				}
			},
			(failedOffer, error) => {
				SVDebugLog.SplunkLog("SocialHelpManager.Collect", error.Category, error.ToString());
				SocialHelpManager.Instance.Log("Error: " + error.Message);
				return false;
			});
	}

	private void OnSuccessPostOfferResponse(string userZid, List<TradingOffer> tradingOffers) {
		// Club requests are also posted as a payload message to the alliance notification
		// conversation.
		if (_type == SocialHelpRequestType.Club) {
			SendAllianceMessage();
		}

		foreach (TradingOffer offer in tradingOffers) {
			SocialHelpManager.Instance.Log(offer.id);
		}

		Order order = OrderboardManager.Instance.GetSpecificOrder(_orderboardId, _orderIndex);
		SocialHelpManager.RaiseHelpRequested(_type, _offer, order);
		// Asks for a user blob save once the offer is posted and the event is raised.
		SVGameManager.RequestSaveUserBlob();
	}

	private void OnFailedPostOfferResponse(TradingOffer failedOffer, TradingService.AuctionError error) {
		SVDebugLog.SplunkLog("SocialHelpManager.OnFailedPostOfferResponse", error.Category, error.ToString());
		SocialHelpManager.Instance.Log("Failed to post offer: " + error);
	}

	private void SendAllianceMessage() {
		AllianceChatMessage message = new AllianceChatMessage("notifSocialRequest");
		message.Payload = Serialize();

		AllianceManager.SendCustomMessageToChat(AllianceChatManager.NotifConversation, message, (error) => {
			if (error != null)
				SocialHelpManager.Instance.Log("Failed to send Social Buy notif message to coop: " + error);
			else
				SocialHelpManager.Instance.Log("Message Sent Successfully: " + Serialize());
		});
	}

	public void Deserialize(string data) {
		// Fields are read by position in Serialize order. A string with no comma leaves every
		// field unchanged. A trailing empty tenth field sets _offerId to an empty string.
		string[] splitData = data.Split(',');
		if (splitData.Length > 1) {
			_orderboardId = splitData[0];
			_orderIndex = int.Parse(splitData[1]);
			_expires = long.Parse(splitData[2]);
			// Parses the enum name exactly as Serialize wrote it through the enum's ToString.
			_type = (SocialHelpRequestType)Enum.Parse(typeof(SocialHelpRequestType), splitData[3]);
			_itemId = splitData[4];
			_itemQty = int.Parse(splitData[5]);
			_coinReward = int.Parse(splitData[6]);
			_xpReward = int.Parse(splitData[7]);
			_requesterId = splitData[8];
			if (splitData.Length > 9)
				_offerId = splitData[9];
		}
	}

	public string Serialize() {
		// For example, board "b", index 2, expiry 900, type Club, item "corn", quantity 5, coins
		// 100, XP 20, requester "42" and no offer ID give "b,2,900,Club,corn,5,100,20,42," with an
		// empty last field.
		return string.Format("{0},{1},{2},{3},{4},{5},{6},{7},{8},{9}",
			_orderboardId,
			_orderIndex,
			_expires,
			_type,
			_itemId,
			_itemQty,
			_coinReward,
			_xpReward,
			_requesterId,
			_offerId);
	}

	private string CreateOfferID() {
		// Concatenates the order index, the current Unix time and the device identifier, then
		// hashes the result with MD5 so the ID has a fixed form.
		string offerId = (
			WellezoConvert.ToStringInvariant(_orderIndex) +
			SVTime.CurrentUnix() +
			SVSystemInfo.deviceUniqueIdentifier);
		return MobileStorageManager.Md5Sum(offerId);
	}

	public string GetHelperZid() {
		// Returns the offer's buyerZid, or "anon" when no offer is attached.
		string result = "anon";
		if (_offer != null)
			result = _offer.buyerZid;
		return result;
	}
}
