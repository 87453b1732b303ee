using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A Connect 4 event: once open, the player starts it and works through its boards of offers;
/// handing offers in earns coins, xp and event points, and lines of handed-in offers earn the
/// board's Connect 4 rewards. The event's reward phases run as quests, one after another.
/// </summary>
public class Connect4EventV2Manager : EventTypeV2MachineManager<Connect4EventV2Manager.Trigger, Connect4EventV2Manager.EventContext>
{
	public enum Trigger
	{
		Reset,
		ActivateForAll,
		StartEvent,
		EndEvent,
	}

	protected override void ConfigureStates()
	{
		_machine.State<NotStartedState>().IsInitialState()
			.On(Trigger.Reset).GoesTo<NotStartedState>()
			.On(Trigger.ActivateForAll).GoesTo<Connect4EventV2ActiveForAllState>();
		_machine.State<Connect4EventV2ActiveForAllState>()
			.On(Trigger.Reset).GoesTo<NotStartedState>()
			.On(Trigger.StartEvent).GoesTo<ActiveState>()
			.On(Trigger.EndEvent).GoesTo<EndState>();
		_machine.State<ActiveState>()
			.On(Trigger.Reset).GoesTo<NotStartedState>()
			.On(Trigger.EndEvent).GoesTo<EndState>();
		_machine.State<EndState>()
			.On(Trigger.Reset).GoesTo<NotStartedState>();
	}

	public override void Initialize(ProtoEventV2 protoData)
	{
		base.Initialize(protoData);
		GetContext().Setup();
	}

	public class EventContext : EventTypeV2Context
	{
		public override object Machine { get; set; }

		public List<Connect4EventV2Phase> Phases { get; private set; }
		public Connect4OfferSetManager OfferSetManager { get; private set; }

		public EventContext()
		{
			Phases = new List<Connect4EventV2Phase>();
		}

		public ProtoConnect4EventV2 ProtoConnect4Event
		{
			get { return ProtoEventV2 as ProtoConnect4EventV2; }
		}

		public void Setup()
		{
			Phases.Clear();
			ProtoConnect4EventV2 data = ProtoConnect4Event;
			if (data == null)
			{
				return;
			}
			if (data.phases != null)
			{
				foreach (ProtoConnect4EventV2Phase phase in data.phases)
				{
					Phases.Add(new Connect4EventV2Phase(phase));
				}
			}
			OfferSetManager = new Connect4OfferSetManager(data.offerSets);
		}

		/// <summary>
		/// The first phase whose quest is not complete, or the last phase when all are.
		/// </summary>
		public Connect4EventV2Phase CurrentPhase
		{
			get
			{
				foreach (Connect4EventV2Phase phase in Phases)
				{
					if (phase.state != PhaseStates.Complete)
					{
						return phase;
					}
				}
				return Phases.Count > 0 ? Phases[Phases.Count - 1] : null;
			}
		}

		/// <summary>
		/// Starts the current phase's quest if it is not running yet.
		/// </summary>
		public void StartCurrentPhase()
		{
			Connect4EventV2Phase phase = CurrentPhase;
			ProtoQuest quest = phase != null ? phase.quest : null;
			if (quest != null && quest.runtimeState != ProtoQuestState.Active && quest.runtimeState != ProtoQuestState.Complete)
			{
				SVQuestManager.Instance.StartQuest(quest, false);
			}
		}

		/// <summary>
		/// The offer is handed in: pays its coins, xp and (boosted) event points, then pays the
		/// board's reward for each Connect 4 it made and moves on when the board is finished.
		/// </summary>
		public void FulfillOffer(Connect4Offer offer, Vector3 position)
		{
			offer.State = Connect4OfferState.Fulfilled;
			ProtoConnect4EventV2 data = ProtoConnect4Event;
			int index = 0;
			if (offer.Coins > 0)
			{
				UIHelper.DooberReward(GameProtoDatabase.GetSoftCostCurrencyName(), offer.Coins, position, index++);
			}
			if (offer.XP > 0)
			{
				UIHelper.DooberReward("xp", offer.XP, position, index++);
			}
			if (offer.Points > 0 && data != null && !string.IsNullOrEmpty(data.eventPointsItem))
			{
				int points = BoostManager.ApplyBoost(offer.Points, BoostModifierType.EventPoints, SVProtoDatabase.GetDataByTypeAndId<ProtoInventoryItem>(data.eventPointsItem));
				UIHelper.DooberReward(data.eventPointsItem, points, position, index++);
			}
			Connect4OfferSet set = OfferSetManager != null ? OfferSetManager.ActiveOfferSet : null;
			if (set != null && set.Offers.Contains(offer))
			{
				int solved = set.CheckForConnect4s();
				for (int i = 0; i < solved; i++)
				{
					GrantConnect4Reward(set, set.NumConnect4s - solved + i + 1, position, ref index);
				}
				OfferSetManager.AdvanceIfFinished();
			}
			SVGameManager.RequestSaveUserBlob();
		}

		private void GrantConnect4Reward(Connect4OfferSet set, int connect4Number, Vector3 position, ref int index)
		{
			ProtoConnect4EventV2 data = ProtoConnect4Event;
			if (data == null)
			{
				return;
			}
			int points = connect4Number == 1 ? data.pointsReward1x : connect4Number == 2 ? data.pointsReward2x : data.pointsReward3x;
			string prizeBox = connect4Number == 1 ? data.prizeBoxReward1x : connect4Number == 2 ? data.prizeBoxReward2x : data.prizeBoxReward3x;
			if (set.IsFastFinishBonusActive)
			{
				points += set.FastFinishBonus;
			}
			if (points > 0 && !string.IsNullOrEmpty(data.eventPointsItem))
			{
				UIHelper.DooberReward(data.eventPointsItem, points, position, index++);
			}
			if (!string.IsNullOrEmpty(prizeBox))
			{
				UIHelper.DooberReward(prizeBox, 1, position, index++);
			}
		}

		public override BlobSaveDictionary GetBlobDataToSave()
		{
			BlobSaveDictionary data = new BlobSaveDictionary();
			if (OfferSetManager != null)
			{
				data.Add("sets", OfferSetManager.GetBlobDataToSave());
			}
			return data;
		}

		public override void RestoreFromBlobData(Dictionary<string, object> savedData)
		{
			if (savedData != null && OfferSetManager != null)
			{
				OfferSetManager.RestoreFromBlobData(savedData.GetDictionary("sets"));
			}
		}
	}

	private class NotStartedState : EventV2NotStartedState<Trigger, EventContext>
	{
		protected override void ActivateForAll()
		{
			_machine.Trigger(Trigger.ActivateForAll);
		}
	}

	/// <summary>
	/// The player plays the event: boards and phases run until the end time.
	/// </summary>
	private class ActiveState : EventV2State<Trigger, EventContext>
	{
		public override bool IsActiveForMeState
		{
			get { return true; }
		}

		public override bool IsActiveForAllState
		{
			get { return true; }
		}

		protected override void DoEntering()
		{
			_context.OfferSetManager.Initialize();
			_context.StartCurrentPhase();
			SVGameNotifications.PeriodicUpdate9Sec += Tick;
		}

		protected override void DoEnteringFromStorage()
		{
			DoEntering();
		}

		protected override void DoExiting()
		{
			SVGameNotifications.PeriodicUpdate9Sec -= Tick;
		}

		private void Tick()
		{
			if (SVTime.CurrentUnix() >= _context.EndTimestamp)
			{
				_machine.Trigger(Trigger.EndEvent);
				return;
			}
			_context.StartCurrentPhase();
		}
	}

	private class EndState : EventV2EndState<Trigger, EventContext>
	{
		public override bool IsEventOver
		{
			get { return true; }
		}
	}
}
