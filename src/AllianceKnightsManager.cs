/*
 * Turns "lendHero" chat messages addressed to the local player into visiting heroes, and tracks
 * the cooldown and cap on asking for them. Update drains a cursor over the current alliance chat
 * conversation, and the cursor is rebuilt when the conversation changes. Each new message goes to
 * HandleInboundMessage, which skips stale and already-answered grants and calls SpawnFarmHand. The
 * first spawn plays an intro and registers the hero when the intro finishes; spawns arriving
 * during that intro register at once. Both timestamps are saved to the user blob, and every change
 * to the request time reschedules a local notification.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Legacy.Wellezo.Zdk;
using Wellezo.Zdk.Services.Common;

/// <summary>
/// Alliance knights manager. Receives chat messages, finds ones that we received and hooks them up
/// </summary>
public sealed class AllianceKnightsManager : MonoBehaviour, IUserBlobCallbacks2
{
    #region Delegates
    /// <summary>
    /// Called when a knight is granted to a user
    /// This is called after the sender has called grant and completes the grant chat exchange cycle
    /// </summary>
    /// <param name="hero">The hero behavior for this knight</param>
    public delegate void KnightGrantedHandler(HeroBehavior hero);

    /// <summary>
    /// Called when a knight is received by a user
    /// This is called after the receiver has accepted the grant and sends back a receive chat response, on success.
    /// This is the first stop for getting the player id of the sender and the url for the farm picture
    /// </summary>
    /// <param name="heroProtoId">Hero proto identifier.</param>
    /// <param name="senderId">Sender identifier.</param>
    /// <param name="playerName">Player name.</param>
    public delegate void KnightReceivedHandler(string heroProtoId, string senderId, string playerName);
    #endregion

    #region Events
    public static event KnightGrantedHandler KnightGranted;
    public static event KnightReceivedHandler KnightReceived;
    #endregion

    public static AllianceKnightsManager Instance = null;

    /// <summary>
    /// Instance is set when an object is constructed and is cleared in OnDestroy.
    /// </summary>
    public AllianceKnightsManager()
    {
        if (GetType() == typeof(AllianceKnightsManager))
        {
            Instance = this;
        }
    }

    /// <summary>
    /// Gets the number of knights that are on the user's farm (may be expired - will be zero if not an alliance member)
    /// </summary>
    /// <value>The number knights.</value>
    public static int NumKnights
    {
        get
        {
            return HeroManager.Instance.VisitingHeroesNotExpired;
        }
    }

    public static int MaxKnightsAllowed
    {
        get
        {
            return (int)SVProtoDatabase.GetSetting("MaxKnightsAllowed");
        }
    }

    public static int MaxKnightRequests
    {
        get{
            return (int)SVProtoDatabase.GetSetting("MaxKnightRequests");
        }
    }

    /// <summary>
    /// The configured interval is passed through the HelpingHand interval boost and truncated to
    /// whole seconds.
    /// </summary>
    public static int KnightRequestIntervalSeconds
    {
		get
		{ 
            int baseValue = (int) SVProtoDatabase.GetSetting("KnightRequestInterval");
            int value = (int)BoostManager.ApplyBoost(baseValue, BoostModifierType.HelpingHand_IntervalTime);
		    return value;
		}
    }

    public static int KnightVisitDurationSeconds
    {
        get
        {
            return (int)SVProtoDatabase.GetSetting("KnightVisitDuration");
        }
    }

    /// <summary>
    /// Every assignment, including restore and reset, removes the pending "request ready"
    /// notification by id and schedules a new one due at NextKnightRequestTimestamp.
    /// </summary>
    private static long LastKnightRequestTimestamp
    {
        get
        {
            return _lastKnightRequestTimestamp;
        }
        set
        {
            _lastKnightRequestTimestamp = value;

            LocalNotificationManager.Instance.RemoveLocalNotification(kKnightRequestReadyNotificationId);

            var body = Legacy.Wellezo.Zdk.ZLocalization.ZLoc.T ("App", "knightRequestReady"); 
            var knightRequestReady = new LocalNotif (
                kKnightRequestReadyNotificationId,
                8,
                body,
                NextKnightRequestTimestamp,
                "timer_request_available",
                "guest",
                null,
                null,
                null
            );
            LocalNotificationManager.Instance.SetLocalNotification(knightRequestReady);
        }
    }

    /// <summary>
    /// The last request time plus the boosted interval; for example, 1000 + 600 = 1600.
    /// </summary>
    public static long NextKnightRequestTimestamp
    {
        get
        {
            return LastKnightRequestTimestamp + KnightRequestIntervalSeconds;
        }
    }

    /// <summary>
    /// Both the cooldown and the cap must allow a request. With a next time of 1600, server time
    /// 1599 returns false and 1600 passes; a farm already holding MaxKnightsAllowed knights still
    /// returns false.
    /// </summary>
    public static bool CanRequestKnights
    {
        get
        {
            if (NextKnightRequestTimestamp > NetStatus.ServerTime) return false;
            if (NumKnights >= MaxKnightsAllowed) return false;

            return true;
        }
    }

    /// <summary>
    /// Seconds left until a request can be sent; zero if it can be sent now.
    /// </summary>
    public static int SecondsUntilCanRequestKnights
    {
        get
        {
            // The difference is negative once the cooldown has passed, hence the clamp to zero.
            var secondsUntilCanRequestKnights = (int)(NextKnightRequestTimestamp - NetStatus.ServerTime);

            if (secondsUntilCanRequestKnights < 0)
                secondsUntilCanRequestKnights = 0;

            return secondsUntilCanRequestKnights;
        }
    }

    /// <summary>
    /// Clearing to 0 sets the next allowed time to just the interval, and the notification is
    /// rescheduled for that time.
    /// </summary>
    public static void ReSetLastKnightRequestTime ()
    {
        LastKnightRequestTimestamp = 0;
    }

    public static void SetLastKnightRequestTime()
    {
        LastKnightRequestTimestamp = NetStatus.ServerTime;
    }

    private static void RaiseKnightReceived(string heroProtoId, string senderId, string playerName)
    {
        if (KnightReceived != null)
        {
            KnightReceived(heroProtoId, senderId, playerName);
        }
    }

    const string kKnightRequestReadyNotificationId = "notif_knight_request_ready";

    /// <summary>
    /// Creation time of the newest chat message already handled. It is persisted so that messages
    /// seen before a restart are not handled again.
    /// </summary>
    double _lastSeenMessageTimestamp;

    SVConversationInfo _conversationInfo;
    SVConversationMessageCursor _messageCursor;
    HeroManager _heroManager;


    static long _lastKnightRequestTimestamp;

    string _playerId;

    /// <summary>
    /// Registers for blob save and restore, and clears the static in-flight flag so it does not
    /// carry over from a previous instance.
    /// </summary>
    public void Awake()
    {
        SVGameManager.Instance.RegisterComponentForUserBlob(this, null);

        FarmHandSpawnInFlight = false;

        // setup player id
        _playerId = WellezoConvert.ToStringInvariant(SVGameManager.PlayerID);
    }

    private void Start()
    {
        _heroManager = HeroManager.Instance;

        AllianceChatController.ConversationChanged += OnConversationChanged;
        // Subscribes before initializing so that a later conversation switch rebuilds the cursor.
        InitWithCurrentConversation();
    }

    private void OnDestroy()
    {
        AllianceChatController.ConversationChanged -= OnConversationChanged;
        Instance = null;
    }

    /// <summary>
    /// Sees of incoming chat messages contain a message requesting a hand
    /// </summary>
    private void Update()
    {
        // Nothing is read in visit mode. Until a conversation exists, the cursor is null and
        // nothing is read either.
        if (!SVGameManager.VisitMode)
        {
            if (_messageCursor != null)
            {
                foreach (SVConversationMessage msg in _messageCursor.NextMessages)
                {
                    HandleInboundMessage(new AllianceChatMessage(msg));
                }
            }
        }
    }

    /// <summary>
    /// Requires a current alliance with a local player; otherwise the message is dropped without
    /// advancing _lastSeenMessageTimestamp. Only grants aimed at this player are logged.
    /// </summary>
    private void HandleInboundMessage(AllianceChatMessage msg)
    {
        if (AllianceManager.CurrentAlliance == null)
        {
            if (msg.Type == "lendHero" && msg.ToPlayerId == this._playerId)
            {
                SVDebugLog.SplunkLog("AllianceKnightsManager.SpawnFarmHand", "Failed: AllianceManager.CurrentAlliance == null", string.Empty);
            }
            return;
        }
        if (AllianceManager.CurrentAlliance.LocalPlayer == null)
        {
            if (msg.Type == "lendHero" && msg.ToPlayerId == this._playerId)
            {
                SVDebugLog.SplunkLog("AllianceKnightsManager.SpawnFarmHand", "Failed: AllianceManager.CurrentAlliance.LocalPlayer == null", string.Empty);
            }
            return;
        }

        // Only messages newer than the last seen one are handled. The marker then moves to this
        // message whatever its type, so each message is handled once, even across restarts.
        if (msg.CreationTime > _lastSeenMessageTimestamp)
        {
            if (msg.Type == "lendHero" && msg.ToPlayerId == this._playerId)
            {
                string messageSender = msg.FromPlayerId;
                string messageSenderHeroProtoID = msg.LendHeroId;
                var alreadyFulfilled = false;

                // A grant whose ReplyTo matches an earlier recorded grant counts as already
                // fulfilled, so two members answering the same request yield one knight.
                foreach (var messageSent in _grantMessages)
                {
                    if (msg.ReplyTo == messageSent.ReplyTo)
                    {
                        alreadyFulfilled = true;
                        break;
                    }
                }

                // The grant is recorded even when no knight is spawned, so a later grant for the
                // same request is also refused.
                _grantMessages.Add(msg);

                if (!alreadyFulfilled && NumKnights < MaxKnightsAllowed)
                {

                    string messageSenderName = msg.PlayerName;

                    string messageSenderPicURL = msg.PlayerPicURL;

                    // The visit ends KnightVisitDurationSeconds after the local current time; for
                    // example, 1000 + 3600 = 4600.
                    long expiration = SVTime.CurrentUnix() + KnightVisitDurationSeconds;

                    bool success = SpawnFarmHand(messageSenderHeroProtoID, messageSender, expiration,
                                                    messageSenderName, messageSenderPicURL);

                    if (success)
                    {
                        SVDebugLog.SplunkLog("AllianceKnightsManager.SpawnFarmHand", "Successfully Received Farmhand " + messageSenderHeroProtoID + " from " + messageSender + " in message " + msg.MessageID, string.Empty);
                        RaiseKnightReceived(messageSenderHeroProtoID, messageSender, messageSenderName);
                    }
                    else
                    {
                        SVDebugLog.SplunkLog("AllianceKnightsManager.SpawnFarmHand", "Farmhand Not Spawned, Failed to spawn " + messageSenderHeroProtoID + " from " + messageSender + " in message " + msg.MessageID, string.Empty);
                    }
                }
                else
                {
                    if(alreadyFulfilled)
                    {
                        SVDebugLog.SplunkLog("AllianceKnightsManager.SpawnFarmHand", "Farmhand Not Spawned, Previously fulfilled request " + messageSenderHeroProtoID + " from " + messageSender + " in message " + msg.MessageID, string.Empty);
                    }
					// The two conditions are logged independently, so one refused grant can
					// produce two log lines.
					if(NumKnights >= MaxKnightsAllowed)
					{
						SVDebugLog.SplunkLog("AllianceKnightsManager.SpawnFarmHand", "Farmhand Not Spawned, Max reached " + messageSenderHeroProtoID + " from " + messageSender + " in message " + msg.MessageID, string.Empty);
					}
                }
            }
            _lastSeenMessageTimestamp = msg.CreationTime;
        }
    }

    /// <summary>
    /// Spawns a farmhand (Hero behavior from the hero manager)
    /// </summary>
    /// <returns><c>true</c>, if hand was spawned, <c>false</c> otherwise.</returns>
    /// <param name="heroProtoId">Hero proto identifier.</param>
    /// <param name="senderId">Sender identifier.</param>
    public bool SpawnFarmHand(string heroProtoId, string senderId, long expiration, string playerName, string playerPic)
    {
        // While an intro is already playing, later grants skip the animation and register the hero
        // straight away, still raising KnightGranted.
        if (FarmHandSpawnInFlight)
        {
			HeroBehavior behaviorPreExisting = _heroManager.SpawnAndRegisterVisitingHero (heroProtoId, senderId, expiration, playerName, playerPic);

            if (KnightGranted != null)
            {
                KnightGranted(behaviorPreExisting);
            }


            return true;
        }

        // Set before the intro starts so that grants handled during it take the branch above.
        FarmHandSpawnInFlight = true;



        // Declared before it is assigned so the lambda can unsubscribe itself and run only once.
        // It ignores animId, so the first AnimationComplete of any animation after subscribing
        // triggers it.
        PlayAnimationAction.AnimationActionCompleteHandler FarmHandIntroComplete = null;
        FarmHandIntroComplete = (animId) =>
        {
            PlayAnimationAction.AnimationComplete -= FarmHandIntroComplete;
			HeroBehavior behavior =  _heroManager.SpawnAndRegisterVisitingHero(heroProtoId, senderId, expiration, playerName, playerPic);

            if (KnightGranted != null)
            {
                KnightGranted(behavior);
            }
            FarmHandSpawnInFlight = false;
        };

        // The handler is subscribed only if the intro starts. If it fails to start, no hero is
        // spawned, the flag is cleared and false is returned.
        var success = IntroduceFarmHand.StartIntroduceFarmHand(heroProtoId, IntroduceFarmHand.HeroSource.SOCIAL);

        if (success)
        {
            PlayAnimationAction.AnimationComplete += FarmHandIntroComplete;
        }
        else
        {
            FarmHandSpawnInFlight = false;
        }


        // True means the intro started; the hero is registered later, so the caller's
        // KnightReceived fires before KnightGranted.
        return success;
    }

    /// <summary>
    /// Does nothing when there is no chat conversation, leaving any previous cursor and grant list
    /// in place. Otherwise it builds a fresh cursor and clears the grant history, so duplicate
    /// detection covers only the current conversation.
    /// </summary>
    private void InitWithCurrentConversation()
    {
        if (AllianceChatManager.ChatConversation != null)
        {
            _conversationInfo = AllianceChatManager.ChatConversation;

            _messageCursor = new SVSingleConversationMessageCursor(_conversationInfo);

            _grantMessages = new List<AllianceChatMessage>();
		}
    }

    /// <summary>
    /// Raised whenever the conversation changes.
    /// </summary>
    /// <param name="type">Type.</param>
    private void OnConversationChanged(AllianceChatConversationType type)
    {
        InitWithCurrentConversation();
    }


	#region BLOBSAVE PUBLIC
    /// <summary>
    /// Saves both timestamps under the short keys defined below.
    /// </summary>
    public BlobSaveDictionary GetBlobDataToSave()
    {
        return new BlobSaveDictionary()
            {
                { kLastSeenMessageTimestamp, _lastSeenMessageTimestamp },
                { kLastKnightRequestTimestamp, LastKnightRequestTimestamp },
            };
    }

    public void RestoreFromBlobData(Dictionary<string, object> ht)
    {
        _lastSeenMessageTimestamp = ht.GetOrDefault<double>(kLastSeenMessageTimestamp, 0.0);
        // Assigning through the property also reschedules the notification. Missing keys restore
        // 0.
        LastKnightRequestTimestamp = ht.GetOrDefault<long>(kLastKnightRequestTimestamp, 0);
    }
    #endregion

    #region PRIVATE_HELP

    // Blob save strings
    const string kLastSeenMessageTimestamp = "lsmt";

    const string kLastKnightRequestTimestamp = "lkrt";

    /// <summary>
    /// Static, so it is shared across instances and outlives the component; Awake resets it.
    /// </summary>
    public static bool FarmHandSpawnInFlight;

    private List<AllianceChatMessage> _grantMessages;
    #endregion
}
