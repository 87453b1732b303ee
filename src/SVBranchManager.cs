/*
 * Connects game startup to the Branch deep-link SDK. Once the game loads, it sets the player
 * identity, starts a session and reads referral data from the link that opened the app; each
 * authentication refreshes the identity. A valid referral is passed to static ReferralReceived
 * subscribers as feature, referring player id, first-session flag and channel. ShareLink builds or
 * reuses a cached link object and properties and reports the share channel the user picked through
 * a callback.
 */
using UnityEngine;
using System;
using Legacy.Wellezo.Zdk;

internal sealed class SVBranchManager : MonoBehaviour {

	#region Public Instance Fields
	public static SVBranchManager Instance;
	#endregion
	
	#region Private Instance Fields
	/// <summary>
	/// Metadata key for the sharing player's id; ShareLink writes it into outgoing links and
	/// CheckForReferral reads it from incoming ones.
	/// </summary>
	private const string playerIdKey = "~playerId";
	private const string channelKey = "~channel";
	private const string isFirstSessionKey = "+is_first_session";
	private const string clickedBranchLinkKey = "+clicked_branch_link";
	private const string sharedChannelKey = "sharedChannel";

	private bool _testMode;
	private BranchUniversalObject _universalObject;
	private BranchLinkProperties _linkProperties;
	#endregion

    #region Public Instance Events
	public static event Action<string, string, bool, string> ReferralReceived; 
	#endregion

	#region Private Instance Methods
	private void RaiseReferralReceived(string feature, string playerId, bool installed, string channel) {
		if (ReferralReceived != null) {
			ReferralReceived(feature, playerId, installed, channel);
		}
	}
	#endregion
	
	#region Constructor
	/// <summary>
	/// Instance is set during construction, before Awake runs, and OnDestroy clears it back to
	/// null.
	/// </summary>
	public SVBranchManager() {
		SVBranchManager.Instance = this;
	}
	#endregion
	
	#region MonoBehaviour Methods
	void Awake() {
		SVEngineNotifications.GameDidLoad += HandleGameDidLoad;
		SVEngineNotifications.Authenticate += HandleAuthenticate;
	}
	
	void OnDestroy() {
		Instance = null;
		SVEngineNotifications.GameDidLoad -= HandleGameDidLoad;
		SVEngineNotifications.Authenticate -= HandleAuthenticate;
	}
	#endregion
	
	#region Event Notifications
	private void HandleAuthenticate(WellezoUsersession session, bool autoFlag) {
		UpdateIdentity();
	}
	#endregion

	private void HandleGameDidLoad() {
		// Unsubscribes itself first, so InitBranch runs once even if GameDidLoad is raised again
		// later.
		SVEngineNotifications.GameDidLoad -= HandleGameDidLoad;
		InitBranch();
	}
	private void UpdateIdentity() {
		// An empty id or "0" is skipped, so no identity is sent until a real id exists;
		// HandleAuthenticate calls this again after each authentication.
		if (!string.IsNullOrEmpty(SVGameManager.PlayerIDString) && (SVGameManager.PlayerIDString != "0")) {
			Branch.setIdentity(SVGameManager.PlayerIDString);
		}
	}
	private void InitBranch() {
		UpdateIdentity();

		bool.TryParse("False", out _testMode);

		if (_testMode) {
			Branch.setDebug();
		}
		
		Branch.initSession(HandleBranchInit);
	}
	private void HandleBranchInit (BranchUniversalObject universalObject, BranchLinkProperties linkProperties, string error) {
		// A session error ends here, so no referral is checked or raised for that session.
		if (error != null) {
			return;
		}
		CheckForReferral(universalObject, linkProperties);
	}
	private void CheckForReferral (BranchUniversalObject universalObject, BranchLinkProperties linkProperties) {
		bool isClicked = true;
		string playerId = null;
		bool isFirstSession = false;
		string channel = null;
		bool tmp;
		// isClicked stays true when the control parameter is missing or unparseable; it becomes
		// false only when the parameter is present and parses as false.
		if (linkProperties.controlParams.ContainsKey(clickedBranchLinkKey) && bool.TryParse(linkProperties.controlParams[clickedBranchLinkKey], out tmp)) {
			isClicked &= tmp;
		}
		if (isClicked && universalObject.metadata.ContainsKey(playerIdKey)) {
			playerId = universalObject.metadata[playerIdKey];
		}
		if (universalObject.metadata.ContainsKey(isFirstSessionKey)) {
			bool.TryParse(universalObject.metadata[isFirstSessionKey], out isFirstSession);
		}
		if (universalObject.metadata.ContainsKey(channelKey)) {
			channel = universalObject.metadata[channelKey];
		}

		// The event fires only when a non-empty player id was read, and the parsed first-session
		// flag is passed as the installed argument.
		if (!string.IsNullOrEmpty(playerId)) {
			RaiseReferralReceived(linkProperties.feature, playerId, isFirstSession, channel);
		}
	}

	/// <summary>
	/// Calls to this empty method are compiled out unless the TRACE_ON symbol is defined.
	/// </summary>
	[System.Diagnostics.Conditional("TRACE_ON")]
	public static void Log(string logString){}

	/// <summary>
	/// onSelected gets the channel string the user shared through when it is present and non-empty.
	/// It gets null when the parameters lack one or when an exception is thrown during setup. When
	/// the SDK reports an error, the callback returns without calling onSelected.
	/// </summary>
	public void ShareLink(string feature, string title, string message, string description, string imageURL, Action<string> onSelected = null) {
		try {
			string playerId = SVGameManager.PlayerIDString;
			// Stage is the player level in invariant form; level 12 gives "level_12".
			string stage = "level_" + SVLevelManager.Instance.Level.ToStringInvariant();
			// The object and link properties are cached after the first share. Later calls update
			// only the canonical identifier, the player id metadata and the stage, so title,
			// description, image and feature keep their first values.
			if (_universalObject == null) {
				_universalObject = new BranchUniversalObject();
				_universalObject.canonicalIdentifier = feature + "from" + playerId;
				_universalObject.title = title;
				_universalObject.contentDescription = description;
				_universalObject.imageUrl = imageURL;
				_universalObject.metadata.Add(playerIdKey, playerId);
			}
			_universalObject.canonicalIdentifier = feature + playerId;
			_universalObject.metadata[playerIdKey] = playerId;
			if (_linkProperties == null) {
				_linkProperties = new BranchLinkProperties();
				_linkProperties.feature = feature;
				_linkProperties.channel = "Twitter";
				_linkProperties.stage = stage;
			}
			_linkProperties.stage = stage;
			Branch.shareLink(_universalObject, _linkProperties, message, (parameters, error) => {
				bool found = false;
				if (error != null) {
					return;
				}
				if (parameters != null) {
					if (parameters.ContainsKey(sharedChannelKey)) {
						string channel = parameters[sharedChannelKey] as string;
						if (onSelected != null) {
							if (!string.IsNullOrEmpty(channel)) {
								onSelected(channel);
								found = true;
							}
						}
					}
				}
				if (!found) {
					if (onSelected != null) {
						onSelected(null);
					}
				}
			});
		} catch (Exception) {
			if (onSelected != null) {
				onSelected(null);
			}
		}
	}
}
