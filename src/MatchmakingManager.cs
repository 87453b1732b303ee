/*
 * Decides whether the co-op join incentive and the key-pick indicator should appear, and grants
 * the incentive once. The work rests on the "Matchmaking" proto record and two inventory flags:
 * one records whether the player was in a co-op when matchmaking ramped, and one records whether
 * the incentive was granted. Features are on when their experiment variant is 2 or higher. The
 * key-pick cooldown timestamp is static and is saved to and restored from the user blob under a
 * key from the proto. Alliance joins are counted in stats when the static coOpJoinSource says they
 * came from the MOTD.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class MatchmakingManager : MonoBehaviour, IUserBlobCallbacks2
{
	/// <summary>
	/// Server time of the last key-pick surfacing. 0 means it has never surfaced, so the indicator
	/// is eligible at once.
	/// </summary>
	private static long _lastKeyPickSurfacing = 0;

	public enum CoOpJoinSource
	{
		UNSET,
		SEARCH,
		RECOMMENDED,
		MOTD,
		INBOX,
		FARM_HOUSE,
		CHAT
	};

	// This is important to be set correctly, as it drives certain stat 
	// tracking
	public static CoOpJoinSource coOpJoinSource = CoOpJoinSource.UNSET;

	public enum InCoOpWhenMatchmakingRampedState
	{
		UNCHECKED,
		NO,
		YES
	};

	public enum CoOpJoinIncentiveState
	{
		NOT_GRANTED,
		GRANTED
	};

	public void Awake()
	{
		// Registers for blob save and restore, which persists _lastKeyPickSurfacing. The join
		// handler added here is removed in OnDestroy.
		SVGameManager.Instance.RegisterComponentForUserBlob(this, callbackBlobLoadIfNeeded: false);
		AlliancePlayerValuesManager.InitializeStateMachine();
		AllianceManager.AllianceJoin += HandleAllianceJoin;
	}

	public void OnDestroy()
	{
		AlliancePlayerValuesManager.CleanupStateMachine();
		AllianceManager.AllianceJoin -= HandleAllianceJoin;
	}

	public static ProtoMatchmaking GetMatchmakingSettings()
	{
		return SVProtoDatabase.GetDataByTypeAndId<ProtoMatchmaking>("Matchmaking");
	}

	public static bool IsMatchmakingOn()
	{
		ProtoMatchmaking protoMatchmaking = GetMatchmakingSettings();
		// A missing proto counts as off. Variants below 2 also count as off.
		return (protoMatchmaking != null) && EosManager.Instance.GetExperimentVariantAsInt(protoMatchmaking.masterOnOff) >= 2;
	}

	public static bool IsMatchmakingDataCollectionOn()
	{
		ProtoMatchmaking protoMatchmaking = GetMatchmakingSettings();
		return (protoMatchmaking != null) && (protoMatchmaking.dataCollectionExperiment != null) && 
			EosManager.Instance.GetExperimentVariantAsInt(protoMatchmaking.dataCollectionExperiment) >= 2;
	}

	public static bool IsJoinCoOpMOTDOn()
	{
		ProtoMatchmaking protoMatchmaking = GetMatchmakingSettings();
		return (protoMatchmaking != null) && (protoMatchmaking.joinCoOpMOTDExperiment != null) && 
		    EosManager.Instance.GetExperimentVariantAsInt(protoMatchmaking.joinCoOpMOTDExperiment) >= 2;
	}

	public static event Action CoOpJoinIncentiveStateChanged;

	public static void RaiseCoOpJoinIncentiveStateChanged()
	{
		if (CoOpJoinIncentiveStateChanged != null)
		{
			CoOpJoinIncentiveStateChanged();
		}
	}
	
	public static bool shouldShowCoOpJoinIncentive(AllianceInfo currentAlliance = null)
	{
		// The creator of the current alliance never sees the incentive.
		if (currentAlliance != null && currentAlliance.LocalPlayer != null && currentAlliance.LocalPlayer.IsCreator)
		{
			return false;
		}
		// Shown only when the player was recorded as not in a co-op during the ramp and has not
		// been granted the incentive yet. UNCHECKED players do not see it.
		return getInCoOpWhenMatchmakingRampedState() == InCoOpWhenMatchmakingRampedState.NO &&
			getCoOpJoinIncentiveState() == CoOpJoinIncentiveState.NOT_GRANTED;
	}

	public static bool HasClaimedAllianceJoinIncentive()
	{
		return getCoOpJoinIncentiveState() == CoOpJoinIncentiveState.GRANTED;

	}

	public static CoOpJoinIncentiveState getCoOpJoinIncentiveState()
	{
		ProtoMatchmaking protoMatchmaking = GetMatchmakingSettings();
		if (protoMatchmaking == null || protoMatchmaking.incentivizedKeyGrantFlag == null)
		{
			return CoOpJoinIncentiveState.NOT_GRANTED;
		}

		int obValue = InventoryHelper.GetFlag(protoMatchmaking.incentivizedKeyGrantFlag);
		// Any nonzero flag value counts as granted.
		switch(obValue)
		{
			case 0:
				return CoOpJoinIncentiveState.NOT_GRANTED;
			default:
				return CoOpJoinIncentiveState.GRANTED;
		}
	}

	public static InCoOpWhenMatchmakingRampedState getInCoOpWhenMatchmakingRampedState()
	{
		ProtoMatchmaking protoMatchmaking = GetMatchmakingSettings();
		if (protoMatchmaking == null || protoMatchmaking.coOpStateDuringRampFlag == null)
		{
			return InCoOpWhenMatchmakingRampedState.UNCHECKED;
		}

		int obValue = InventoryHelper.GetFlag(protoMatchmaking.coOpStateDuringRampFlag);
		// Flag 1 means YES and 2 means NO. Any other nonzero value is treated as YES.
		switch(obValue)
		{
			case 0:
				return InCoOpWhenMatchmakingRampedState.UNCHECKED;
			case 1:
				return InCoOpWhenMatchmakingRampedState.YES;
			case 2:
				return InCoOpWhenMatchmakingRampedState.NO;
			default:
				return InCoOpWhenMatchmakingRampedState.YES;
		}
	}
	
	public static int AllianceJoinIncentive()
	{
		ProtoMatchmaking protoMatchmaking = GetMatchmakingSettings();
		if (protoMatchmaking == null)
		{
			return 0;
		}

		return protoMatchmaking.coOpIncentiveAmount;
	}

	public static void setInCoOpWhenMatchmakingRampedState(bool inCoOp)
	{
		InCoOpWhenMatchmakingRampedState inCoOpWhenMatchmakingRampedState = getInCoOpWhenMatchmakingRampedState();
		ProtoMatchmaking protoMatchmaking = GetMatchmakingSettings();
		// Writes only while the state is UNCHECKED, so the first recorded answer sticks. A later
		// call cannot flip YES to NO.
		if (inCoOpWhenMatchmakingRampedState == InCoOpWhenMatchmakingRampedState.UNCHECKED &&
			protoMatchmaking != null &&
			protoMatchmaking.coOpStateDuringRampFlag != null)
		{
			// Example: inCoOp true stores 1, which reads back as YES. False stores 2, which reads
			// back as NO.
			int obValue = inCoOp ? 1 : 2;
			InventoryHelper.SetFlag(protoMatchmaking.coOpStateDuringRampFlag, obValue);
		}
	}

	public static void TryGrantAllianceJoinIncentive(Vector3 dooberOrigin)
	{
		ProtoMatchmaking protoMatchmaking = GetMatchmakingSettings();
		InCoOpWhenMatchmakingRampedState coopState = getInCoOpWhenMatchmakingRampedState();
		// Players still UNCHECKED can be granted the incentive. Only GRANTED, a missing proto, or
		// YES stop it.
		if (getCoOpJoinIncentiveState() == CoOpJoinIncentiveState.GRANTED ||
			protoMatchmaking == null ||
			coopState == InCoOpWhenMatchmakingRampedState.YES)
		{
			return;
		}
		
		// The granted flag is set before the doobers spawn, so a second call returns at the guard
		// above.
		InventoryHelper.SetFlag(protoMatchmaking.incentivizedKeyGrantFlag, 1);
		SprayUIDooberFromCenter(protoMatchmaking.coOpIncentiveReward, AllianceJoinIncentive(), dooberOrigin);
		RaiseCoOpJoinIncentiveStateChanged();
	}

	public static void TryChangeToIncentiveNotGrantedState()
	{
	}

	private static void SprayUIDooberFromCenter(string item, int amount, Vector3 dooberLocalPosition)
	{
		Vector3 centerOfScreenWorld = UICamera.mainCamera.ViewportToWorldPoint( new Vector3(.5f, .5f, -150f) );
		// One doober per unit of the reward. Each one waits 0.1 s longer than the last, so an
		// amount of 3 gives pauses of 0, 0.1 and 0.2 s.
		for (int i = 0; i < amount; i++)
		{
			GameObject obItem = SVUIManager.Instance.CreateDooberForResource(item, 1, centerOfScreenWorld);
			float timeSpend = 1.5f;
			float pauseTime = 0.1f;
			SVDoober doober = obItem.GetComponent<SVDoober>();
			// Keeps the caller's x and y and moves z 400 units closer.
			doober.transform.localPosition = new Vector3(dooberLocalPosition.x, dooberLocalPosition.y, dooberLocalPosition.z - 400f);
			doober.PauseTime = pauseTime * i;
			doober.DisperseOnMap = false;
			doober.customSize = 75f;
			doober.DispersalTime = timeSpend;
			doober.TextColor = new Color(0f, 0f, 0f, 0f);
			doober.AllowMaxOverflow = true;
		}
	}

	public static long lastKeyPickSurfacing
	{
		get { return _lastKeyPickSurfacing; }
		protected set { _lastKeyPickSurfacing = value; }
	}

	public static event Action KeyPickIndicatorCooldownChanged;

	public static void RaiseKeyPickIndicatorCooldownChanged()
	{
		if (KeyPickIndicatorCooldownChanged != null)
		{
			KeyPickIndicatorCooldownChanged();
		}
	}

	public static bool ShouldAddKeyPickIndicator()
	{
		if (!IsMatchmakingOn() || !shouldShowCoOpJoinIncentive(AllianceManager.CurrentAlliance))
		{
			return false;
		}

		ProtoMatchmaking protoMatchmaking = GetMatchmakingSettings();
		if (protoMatchmaking == null)
		{
			return false;//safety valve
		}

		if (!NetStatus.IsOnline())
		{
			return false;
		}

		// Example: with a cooldown of 3600 and last surfacing at 9900, the indicator returns once
		// ServerTime passes 13500.
		return (_lastKeyPickSurfacing == 0 || _lastKeyPickSurfacing + protoMatchmaking.keyPickIncentiveCoolDown < NetStatus.ServerTime);
	}

	public static int KeyJoinIncentive
	{
		get 
		{
			ProtoMatchmaking protoMatchmaking = GetMatchmakingSettings();
			if (protoMatchmaking == null)
			{
				return 0;
			}

			return protoMatchmaking.coOpIncentiveAmount;
		}
	}

	public static void TriggerCooldownOnKeyPickIndicator()
	{
		ProtoMatchmaking protoMatchmaking = GetMatchmakingSettings();
		// A ServerTime of -1 stops the cooldown from being stamped from an unknown time.
		if (protoMatchmaking == null || NetStatus.ServerTime == -1)
		{
			return;
		}

		// Only stamps the cooldown while the indicator would show, so a repeat call does not push
		// the cooldown further out.
		if (ShouldAddKeyPickIndicator())
		{
			// This is convuluted.  It would make more sense just to set _lastKeyPickSurfacing to ServerTime,
			// but we do not want to trigger offline tests, so this is the most direct way to go about it.
			_lastKeyPickSurfacing = NetStatus.ServerTime - 100;//Cheat our way into a netsave
			SVGameManager.RequestSaveUserBlob();
			RaiseKeyPickIndicatorCooldownChanged();
		}
	}

	public static void ResetKeyPickIndicatorCooldown()
	{
	}

	private void HandleAllianceJoin(string allianceId, bool isOwner)
	{
		if (StatManager.Instance == null)
		{
			return;
		}

		switch (coOpJoinSource)
		{
			case CoOpJoinSource.MOTD:
				StatManager.Instance.TrackCount("hud_clicks", "motd", "coop_recommendation", "click_join", statJoinString, 1);
				break;
			default:
				break;
		}
	}

	/// <summary>
	/// "NOT INC" once the incentive has been claimed, otherwise "INC".
	/// </summary>
	public static string statJoinString { get { return HasClaimedAllianceJoinIncentive() ? "NOT INC" : "INC"; } }

	public BlobSaveDictionary GetBlobDataToSave()
	{
		BlobSaveDictionary dict = new BlobSaveDictionary();
		ProtoMatchmaking protoMatchmaking = GetMatchmakingSettings();
		if (protoMatchmaking != null && protoMatchmaking.keyPickIncentiveKey != null)
		{
			// Nothing is saved without a configured key. RestoreFromBlobData then returns early as
			// well.
			dict.Add(protoMatchmaking.keyPickIncentiveKey, _lastKeyPickSurfacing);
		}
		return dict;
	}

	public void RestoreFromBlobData(Dictionary<string, object> dict)
	{
		ProtoMatchmaking protoMatchmaking = GetMatchmakingSettings();
		if (protoMatchmaking == null || protoMatchmaking.keyPickIncentiveKey == null)
		{
			return;
		}
		// A missing entry restores 0, which makes the indicator eligible again.
		_lastKeyPickSurfacing = dict.GetOrDefault(protoMatchmaking.keyPickIncentiveKey, 0L);
	}
}
