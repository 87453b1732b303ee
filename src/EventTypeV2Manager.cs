/*
 * Abstract MonoBehaviour base for one event type. Subclasses supply the Context and the current
 * state object. Initialize copies proto data into the context and builds its bonus quest manager.
 * The status queries delegate to GetState and report false when there is no state. Update forwards
 * each frame to the state, and OnDestroy disposes the bonus quest manager so it stops listening
 * for quest notifications.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class EventTypeV2Manager : MonoBehaviour, IUserBlobCallbacks2, IUserBlobCallbacksUniqueIdentifier
{
	#region serialized properties
	
	#endregion

	#region public properties

	/// <summary>
	/// Returns an empty string rather than null when there is no context, so callers always get a
	/// usable key.
	/// </summary>
	public string UniqueIdentifier { get { return Context == null ? string.Empty : Context.ID; } }

	public abstract IEventTypeV2Context Context { get; protected set; }

	public virtual bool IsPersistent()
	{
		return false;
	}

	public virtual bool IsActiveForMe()
	{
		// The base GetState returns null, so without an override every status check here, and
		// IsTutorialComplete, reports false.
		if(GetState() == null)
			return false;
		
		return GetState().IsActiveForMeState;
	}

	public virtual bool IsActiveForAll()
	{
		if(GetState() == null)
			return false;

		return GetState().IsActiveForAllState;
	}

	public virtual bool IsEventOver()
	{
		if(GetState() == null)
			return false;

		return GetState().IsEventOver;
	}

	public virtual EventV2StateBase GetState()
	{
		return null;
	}

	public virtual string GetStateName()
	{
		return "UNDEFINED_STATE";
	}

	#endregion

	#region private members

	#endregion

	#region public methods

	public virtual void Initialize(ProtoEventV2 protoData)
	{
		// Subclasses must create Context before calling this, otherwise initialization silently
		// does nothing.
		if(Context == null)
			return;

		Context.ID = protoData.id;
		Context.manager = this;
		Context.ProtoEventV2 = protoData;
		
		// A missing timestamp becomes 0; an end of 0 makes IsEligibleForAll false for any current
		// time above 0.
		Context.StartTimestamp = protoData.startTimestamp.EvaluateOrDefault(0);
		Context.EndTimestamp = protoData.endTimestamp.EvaluateOrDefault(0);
		Context.Requirements = protoData.requirements;
		Context.GemTabs = protoData.gemTabs;
		// Built last because the bonus quest manager's handlers read the context's ProtoEventV2.
		// Construction may subscribe to QuestEvent, which OnDestroy undoes.
		Context.BonusQuestManager = new EventV2BonusQuestManager(Context, protoData.bonusQuests);
	}

	public virtual bool IsTutorialComplete()
	{
		EventV2StateBase state = GetState();
		if(state == null)
			return false;

		return state.IsTutorialCompleteState;
	}

	/// <summary>
	/// Only bonus quests count: true when questId equals the id of a non-null bonus ProtoQuest. A
	/// null context or missing manager gives false.
	/// </summary>
	public static bool IsValidQuest(IEventTypeV2Context context, string questId)
	{
		return IsValidBonusQuest(context, questId);
	}
	
	protected static bool IsValidBonusQuest(IEventTypeV2Context context, string questId)
	{
		if(context != null && context.BonusQuestManager != null && context.BonusQuestManager.BonusProtoQuests != null)
		{
			foreach(ProtoQuest bonusProtoQuest in context.BonusQuestManager.BonusProtoQuests)
			{
				if(bonusProtoQuest != null && bonusProtoQuest.id == questId)
					return true;
			}
		}

		return false;
	}

	public bool IsEventExpiring()
	{
		// Expiring means the event is still active for all players but the current time is past
		// its end timestamp.
		return IsActiveForAll() && SVTime.CurrentUnix() > Context.EndTimestamp;
	}

	public virtual bool IsEligibleForAll()
	{
		long now = SVTime.CurrentUnix();
		
		// Both ends are inclusive: with start 100 and end 200, times 100 and 200 pass and 201
		// fails.
		if(now < Context.StartTimestamp || now > Context.EndTimestamp)
			return false;

		if(EosManager.Instance.GetExperimentVariantAsInt(Context.ProtoEventV2.experiment) == 0)
			return false;

		return true;
	}

	public bool IsEligibleForMe()
	{
		if(!IsEligibleForAll())
			return false;
		
		// Global eligibility is checked first, then the level unlock, then the requirements
		// expression. Requirements that yield no value default to true and do not block.
		if(!(Context as EventTypeV2Context).isUnlockedByLevel())
			return false;

		if(!Context.Requirements.EvaluateOrDefault(true))
			return false;
		
		return true;
	}

	public void ProcessEndFTUEQuest()
	{
		if(Context != null && Context.ProtoEventV2 != null)
		{
			string endQuestId = Context.ProtoEventV2.endFTUEQuestId;
			
			// The end-of-tutorial quest is processed only when the proto names one.
			if(!string.IsNullOrEmpty(endQuestId))
				SVQuestManager.Instance.ProcessQuest(endQuestId);
		}
	}

	#endregion
	
	#region private methods
	
	#endregion
	
	#region mono methods

	public abstract void Awake();

	public virtual void Update()
	{
		// Only states that implement IStateMachineStateUpdate receive the per-frame tick.
		IStateMachineStateUpdate state = GetState() as IStateMachineStateUpdate;

		if(state != null)
			state.Update();
	}

	public virtual void OnDestroy()
	{
		// Disposing removes the static QuestEvent subscription, which would otherwise keep the
		// handler alive after this object is destroyed.
		if(Context != null && Context.BonusQuestManager != null)
			Context.BonusQuestManager.Dispose();
	}

	#endregion

	#region additions

	#endregion

	#region interface implementations

	public abstract BlobSaveDictionary GetBlobDataToSave();
	public abstract void RestoreFromBlobData(Dictionary<string, object> membersAndValues);

	#endregion
	
	#region protected methods

	protected void ThrowInvalidTriggerError(System.Type state, string trigger)
	{

	}

	#endregion
}
