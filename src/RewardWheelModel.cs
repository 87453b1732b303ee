/*
 * Holds the state of one reward wheel: the twelve rolled rewards, where each one sits on the
 * wheel, the spin result, the daily view count and the game state. GenerateRewards rolls a reward
 * for each slot and shuffles the placements. SpinWheel then picks the winning slot, either from a
 * first-view chance or from a random card deck, and PlacementLastSlotWon maps that slot to its
 * position on the wheel. ChangeState moves through the GameState enum one step per call, counts a
 * view and regenerates rewards after COLLECT, and raises the static ChangeStateEvent at once or
 * after a delay. GetBlobDataToSave and RestoreFromBlobData keep views, state and rewards between
 * sessions.
 */
using Wellezo.Core.Util;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;


public class RewardWheelModel
{
    /// <summary>
    /// The slot whose win SpinWheel logs as a jackpot; it is also one of the four gem slots in
    /// _gemPlacements.
    /// </summary>
    private const int JACKPOT_SLOT = 12;
    /// <summary>
    /// Rewards are stored at index slot - 1, so valid slot numbers run 1..12, and both save and
    /// restore cap the reward list at this length.
    /// </summary>
    public const int NUM_POTENTIAL_REWARDS = 12;
    private const string WEIGHTED_LOOT_TABLE_LIST = "ads_reward_wheel_list";
    
    public const string W2E_GAME_DECK_SETTING = "W2EGameDeck";
    
    public const string DEFAULT_LOOT_REWARD = "coin";
    public const int DEFAULT_LOOT_REWARD_AMOUNT = 30;

    /// <summary>
    /// SpinWheel parses this as "slot,percent": on a player's first view, slot 4 wins when a roll
    /// of 0..99 is below 80.
    /// </summary>
    private const string FIRST_ROLL_SLOT_CHANCE = "4,80";

    // how many times the player can use the rewards wheel
    private const int DEFAULT_MAX_VIEWS = 4;

    /// <summary>
    /// The declaration order matters, because ChangeState advances most states with ++ to the next
    /// declared value.
    /// </summary>
    public enum GameState
    {
        INITIALIZE,
        WATCHVIDEO,
        SPIN,
        SPINNING,
        DETERMINING_PRIZE,
        COLLECT,
        PREPARE_NEWGAME,
        GETMORESPINS,
    }

    public enum WheelType
    {
        GAMEBOARD,
        QUEST
    }

    private GameState _currentState;
    public GameState CurrentState {
        get { return _currentState; }
    }

    /// <summary>
    /// Views used in the current day; HasViews sets it back to zero once the last view time is at
    /// or before the day start.
    /// </summary>
    private int _numViews;
    public int NumViews {
        get { return _numViews; }
    }

    /// <summary>
    /// -1 means no slot has been won yet; the GETMORESPINS step sets it back to -1.
    /// </summary>
    private int _lastSlotWon = -1;
    public int LastSlotWon {
        get { return _lastSlotWon; }
    }

    /// <summary>
    /// Turns the won slot number into its 1-based position on the wheel. For example, with
    /// placements [5, 2, 9, 4, ...] and slot 9 won, index 2 matches and 3 is returned. When no
    /// placement matches, as with -1, the raw slot number is returned unchanged.
    /// </summary>
    public int PlacementLastSlotWon {
        get {
            int placement = _lastSlotWon;
            for(int i = 0; i < _randRewardsPlacements.Count; i++) {
                if (_randRewardsPlacements[i] == _lastSlotWon) {
                    placement = i + 1; // 1 indexed
                    break;
                }
            }
            return placement;
        }
    }

    private WheelType _wheelType;
    public WheelType Type {
        get { return _wheelType; }
    }

    /// <summary>
    /// Unix seconds of the last counted view. It is 0 after ForceResetViews, which makes every
    /// day-start check treat the views as stale.
    /// </summary>
    private long _lastViewTimeStamp;
    private List<Dictionary<string, int>> _rewardsList = new List<Dictionary<string, int>>(NUM_POTENTIAL_REWARDS);
    /// <summary>
    /// The entry at index i holds the slot number shown at wheel position i + 1;
    /// GenerateRewardPlacements rebuilds it.
    /// </summary>
    private List<int> _randRewardsPlacements;

    public List<int> RandRewardsPlacements {
        get { return _randRewardsPlacements; }
    }

    /// <summary>
    /// Between them the two arrays hold each slot from 1 to 12 exactly once. Gem slots are shuffled
    /// only among themselves, so they always land on the four fixed wheel positions that
    /// GenerateRewardPlacements sets.
    /// </summary>
    private int[] _otherRewardPlacements = new int[] { 1, 2, 3, 5, 6, 8, 9, 11 };
    private int[] _gemPlacements = new int[] { 4, 7, 10, 12 };

    private bool _firstSpin = true;
    public bool FirstSpin {
        get { return _firstSpin; }
    }

    /// <summary>
    /// Gameboard wheels read their daily limit from the W2EGBViews setting; quest wheels use
    /// DEFAULT_MAX_VIEWS.
    /// </summary>
    public int MaxViews
    {
        get
        {
            if (Type == WheelType.GAMEBOARD)
            {
                return (int)SVProtoDatabase.GetSetting("W2EGBViews");
            }
            else
            {
                return DEFAULT_MAX_VIEWS;
            }
        }
    }

    /// <summary>
    /// True when the last generate or restore left the rewards incomplete or filled some slot with
    /// the fallback coin reward; RetryGenerate exposes it.
    /// </summary>
    private bool _retryGenerate = true;

    private SchedulerProcess _raiseEventProcess;

    /// <summary>
    /// The event is static, so subscribers hear state changes from every wheel instance of both
    /// types.
    /// </summary>
    public static event Action<GameState> ChangeStateEvent;

    /// <summary>
    /// Only the type is set here. Rewards and placements stay empty until GenerateRewards or
    /// RestoreFromBlobData runs, and SpinWheel generates them itself if they are still empty.
    /// </summary>
    public RewardWheelModel(WheelType wheelType)
    {
        _wheelType = wheelType;
    }

    /// <summary>
    /// Clears the day's views first, then returns the state to WATCHVIDEO.
    /// </summary>
    public void AdminReset()
    {
        ForceResetViews();
        ResetGame();
    }

    public void ForceResetViews()
    {
        _lastViewTimeStamp = 0;
        _numViews = 0;
    }

    public void SetToInitialize()
    {
        _currentState = GameState.INITIALIZE;
    }

    public void ResetGame()
    {
        _currentState = GameState.WATCHVIDEO;
    }

    /// <summary>
    /// Stamps the view with the current time so that HasViews and GetViewsAvailable can tell
    /// today's views from older ones.
    /// </summary>
    public void IncrementViews()
    {
        _numViews++;
        _lastViewTimeStamp = SVTime.CurrentUnix();
        AdsPlatformManager.Instance.RaiseUpdateViews();
    }

    /// <summary>
    /// Picks the winning slot into _lastSlotWon; the wheel animation reads it back through
    /// PlacementLastSlotWon.
    /// </summary>
    public void SpinWheel()
    {
        // generate rewards if we don't have any generated for some reason
        if(_rewardsList == null || _rewardsList.Count == 0) {
            GenerateRewards();
            SVDebugLog.SplunkLog("Rewards empty while trying to spin the wheel", "Ads RewardWheel");
        }

        // choose the reward
        bool isFirstRoll = false;
        // chanceValues[0] is the slot and chanceValues[1] is the percent chance; the same slot is
        // also the fallback when no card is drawn.
        string[] chanceValues = FIRST_ROLL_SLOT_CHANCE.Split(',');
        // The first-roll chance applies only before any view has been counted.
        if(_numViews == 0) {
            int percentage = int.Parse(chanceValues[1]);
            // With integer bounds, Range yields 0..99, so a percent of 80 wins on 80 of the 100
            // possible values.
            if(UnityEngine.Random.Range(0, 100) < percentage) {
                isFirstRoll = true;
                _lastSlotWon = int.Parse(chanceValues[0]);
            }
        }

        if(!isFirstRoll) {
            string deckName = (string)SVProtoDatabase.GetSetting(W2E_GAME_DECK_SETTING);
            ProtoRandomCard card = DecksOfCardsManager.Instance.GetCardByRandomChance(deckName);

            if (card == null) {
                SVDebugLog.SplunkLog("Slot could not be selected from Card Deck=" + deckName, "Ads RewardWheel");
                _lastSlotWon = int.Parse(chanceValues[0]);
            } else {
                // The card's item text carries the slot number; for example, an item containing
                // "7" selects slot 7.
                _lastSlotWon = GetSlotNumber(card.item);
            }
        }

        if(_lastSlotWon == JACKPOT_SLOT) {
            Dictionary<string, int> rewards = GetSlotLootRewards(_lastSlotWon);
            string lootId = string.Empty;
            int amount = 0;
            foreach (KeyValuePair<string, int> kvp in rewards) {
                lootId = kvp.Key;
                amount = kvp.Value;
                break;
            }
            // The format placeholders put the amount before the loot id in the message.
            SVDebugLog.SplunkLog(string.Format("Watch To Earn - {0} has won the jackpot! Total of {2} {1}s Won", Legacy.Wellezo.Zdk.DapiClientV2.Singleton.CurrentSessionObject.PlayerId, lootId, amount), string.Empty);
        }
    }

    /// <summary>
    /// Reads the first run of digits in the name, so "slot11" gives 11. With no digits the match
    /// value is empty, TryParse fails and writes 0 to slotNumber, so the method returns 0.
    /// </summary>
    private int GetSlotNumber(string slotName) {
        int slotNumber = -1;
        if(int.TryParse(Regex.Match(slotName, @"\d+").Value, out slotNumber) == false) {
            SVDebugLog.SplunkLog("Could not get a slot number from " + slotName, "Ads RewardWheel");
        }
        
        return slotNumber;
    }

    /// <summary>
    /// Returns the reward for the inputted slotNumber.  
    /// Note that some slots contain multiple rewards, but the only one we may want to show is the first one; for those, use this function.
    /// </summary>
    /// <param name="slotNumber"></param>
    /// <returns></returns>
    public KeyValuePair<string, int> GetSlotFirstLoot(int slotNumber) {
        // This default is returned when the slot has no rewards.
        KeyValuePair<string, int> firstReward = new KeyValuePair<string, int>( DEFAULT_LOOT_REWARD, DEFAULT_LOOT_REWARD_AMOUNT );

        Dictionary<string, int> rewards = GetSlotLootRewards(slotNumber);
        if (rewards != null && rewards.Count > 0) {
            foreach (KeyValuePair<string, int> kvp in rewards) {
                firstReward = kvp;
                break;
            }
        }

        return firstReward;
    }

    // Award the user with the proto inventory item or market item
    public bool CollectRewardLoot(string lootId, int amount)
    {
        bool result = false;
        ProtoInventoryItem item = SVProtoDatabase.GetDataByTypeAndId <ProtoInventoryItem>(lootId);

        if (item == null)
        {
            IProtoMarketItem marketItem = SVProtoDatabase.GetDataByTypeAndId<IProtoMarketItem>(lootId);
            if (marketItem == null)
            {
                SVDebugLog.SplunkLog("RewardWheelModel.CollectRewadLoot function failed.", "Ads RewardWheel");
            }
            else
            {
                // Market items are granted by their card data proto id, not by lootId.
                MarketItemReward marketItemReward = new MarketItemReward(marketItem.cardDataProtoId, amount);
                result = marketItemReward.Grant(true);
            }
        }
        else
        {       
            ItemReward reward = new ItemReward(item.id, amount);
            reward.GrantSilently(true);
            result = reward.Granted;
        }

        return result;
    }

    /// <summary>
    /// Returns the next loot rewards for the inputted slot number.  These rewards cannot be multiplied; they have already been rolled.
    /// </summary>
    /// <param name="slotNumber"></param>
    /// <returns></returns>
    public Dictionary<string, int> GetSlotLootRewards(int slotNumber) 
    {
        // This default is returned when the slot is outside 1..Count or its entry is null, so
        // callers always get a dictionary.
        Dictionary<string, int> newRewards = new Dictionary<string, int>{{DEFAULT_LOOT_REWARD, DEFAULT_LOOT_REWARD_AMOUNT}};
        if(_rewardsList != null && slotNumber > 0 && _rewardsList.Count >= slotNumber && _rewardsList[slotNumber - 1] != null) {
            // The stored dictionary itself is returned, so any change the caller makes alters the
            // wheel's rewards.
            newRewards = _rewardsList[slotNumber - 1];
        } else {
            SVDebugLog.SplunkLog("Invalid loot rewards in GetSlotLootRewards(" + slotNumber + "); failed setting default reward instead", "Ads RewardWheel");
        }

        return newRewards;
    }

    /// <summary>
    /// Replaces all twelve rewards and reshuffles the placements, so it must run before a spin
    /// shows or collects them; ChangeState calls it after COLLECT when views remain.
    /// </summary>
    public List<Dictionary<string, int>> GenerateRewards()
    {
        _rewardsList.Clear();
        // Cleared here, and set again below if any slot falls back to the default reward.
        _retryGenerate = false;

        int rewardsStartIndex = 0;

        WeightedProtoIdList weightedIdList = new WeightedProtoIdList(WEIGHTED_LOOT_TABLE_LIST);
        
        // roll for the prize
        for(int i = rewardsStartIndex; i < NUM_POTENTIAL_REWARDS; i++) {
            // Each roll takes the next lightest entry of the weighted list, so one list instance
            // is shared across all twelve rolls.
            Dictionary<string, int> rewards = GetLootRewards(WEIGHTED_LOOT_TABLE_LIST, weightedIdList);
            if(rewards.Count == 0) {
                SVDebugLog.SplunkLog("LootTable( " + WEIGHTED_LOOT_TABLE_LIST + ") is returning empty rewards.\nFallback to Default Loot.", "Ads RewardWheel");
                // An empty roll still fills its slot, so the list keeps twelve entries and the
                // slot indexes stay aligned.
                rewards.Add(DEFAULT_LOOT_REWARD, DEFAULT_LOOT_REWARD_AMOUNT);

                _retryGenerate = true;
            }
            _rewardsList.Add(rewards);
        }
        
        // shuffle the slot placements
        Shuffle.InPlaceShuffle(_otherRewardPlacements);
        Shuffle.InPlaceShuffle(_gemPlacements);

        GenerateRewardPlacements();

        return _rewardsList;
    }

    /// <summary>
    /// Builds the wheel order from the eight other slots in their shuffled order, with gems
    /// inserted at indexes 3, 6, 9 and 11. Tracing it: the list starts with 8 items, the insert at
    /// 3 makes 9, at 6 makes 10, at 9 makes 11, and the insert at 11 appends the twelfth. The gems
    /// therefore end up at wheel positions 4, 7, 10 and 12.
    /// </summary>
    private void GenerateRewardPlacements() {
        _randRewardsPlacements = new List<int>();
        for (int i = 0; i < _otherRewardPlacements.Length; ++i) {
            _randRewardsPlacements.Add(_otherRewardPlacements[i]);
        }
        _randRewardsPlacements.Insert(3, _gemPlacements[0]);
        _randRewardsPlacements.Insert(6, _gemPlacements[1]);
        _randRewardsPlacements.Insert(9, _gemPlacements[2]);
        _randRewardsPlacements.Insert(11, _gemPlacements[3]);
    }

    private Dictionary<string, int> GetLootRewards(string weightedListProtoId, WeightedProtoIdList list) {
        LootArgs lootArgs = new LootArgs(list.GetNextLightestEntry());
        Dictionary<string, int> rewards = LootTableManager.Instance.RollDoobers(lootArgs);
        return rewards;
    }

    private void KillProcesses()
    {
        if (_raiseEventProcess != null)
        {
            _raiseEventProcess.Kill();
            _raiseEventProcess = null;
        }
    }

    /// <summary>
    /// Scheduled callback that raises whatever state is current when the delay ends, then drops the
    /// process reference.
    /// </summary>
    private void onRaiseChangeEventProcess(SchedulerProcess process)
    {
        RaiseChangeStateEvent(_currentState);
        KillProcesses();
    }

    public void RaiseChangeStateEvent(GameState state)
    {
        if (ChangeStateEvent != null)
        {
            ChangeStateEvent(state);
        }
    }

    public void StartNewGame()
    {
        _currentState = GameState.INITIALIZE;
        ChangeState();
    }

    public void SetRanOutOfViews()
    {
        _currentState = GameState.GETMORESPINS;
        ChangeState();
    }

    /// <summary>
    /// Advances the state as ChangeState(int) does; nextState names the state the caller moves the
    /// wheel on to.
    /// </summary>
    public bool ChangeState(GameState nextState, int raiseEventDelayMs = 0)
    {
        return ChangeState(raiseEventDelayMs);
    }

    /// <summary>
    /// Advances the state machine one step from the current state, then announces the result.
    /// COLLECT counts a view; if views remain it rerolls the rewards and moves to PREPARE_NEWGAME,
    /// otherwise it moves to GETMORESPINS. GETMORESPINS stays where it is and clears the won slot.
    /// Every call requests a save, and the method returns false only when the wheel ends in
    /// GETMORESPINS.
    /// </summary>
    public bool ChangeState(int raiseEventDelayMs = 0)
    {
        switch (_currentState)
        {
            case GameState.INITIALIZE:
                _currentState++;
                break;

            case GameState.WATCHVIDEO:
                _currentState++;
                break;
            
            case GameState.SPIN:
                _currentState++;
                break;
            
            case GameState.SPINNING:
                // From this step on, FirstSpin reports false.
                _firstSpin = false;
                _currentState++;
                break;

            case GameState.DETERMINING_PRIZE:
                _currentState++;
                break;
            
            case GameState.COLLECT:
                IncrementViews();
                if (HasViews())
                {
                    GenerateRewards();
                    _currentState = GameState.PREPARE_NEWGAME;
                }
                else
                {
                    _currentState = GameState.GETMORESPINS;
                }
                break;
            
            case GameState.PREPARE_NEWGAME:
                _currentState++;
                break;
            
            case GameState.GETMORESPINS:
                _lastSlotWon = -1;
                break;

        }

        // A zero delay raises the event at once; any other delay schedules a cancellable one-shot
        // callback that raises it later.
        if (raiseEventDelayMs == 0)
        {
            RaiseChangeStateEvent(_currentState);
        }
        else
        {
            Scheduler scheduler = SchedulerManager.Instance.Scheduler();            
            _raiseEventProcess = scheduler.CancellableOneTimeCallbackRelative(raiseEventDelayMs, new Action<SchedulerProcess>(onRaiseChangeEventProcess));
        }

        SVGameManager.RequestSaveUserBlob();

        return _currentState != GameState.GETMORESPINS;
    }

    public string GetRewardItem()
    {
        return DEFAULT_LOOT_REWARD;
    }

    public int GetRewardAmount()
    {
        return DEFAULT_LOOT_REWARD_AMOUNT;
    }

    /// <summary>
    /// Returns how many views remain without changing any state. For example, with MaxViews 4 and 3
    /// views stamped today it returns 1; if the last view is from before today's start, the count
    /// is treated as 0 and it returns 4.
    /// </summary>
    public int GetViewsAvailable()
    {
        int views = _numViews;
        if (_lastViewTimeStamp <= SVTime.DayStartSeconds())
        {
            views = 0;
        }
        return MaxViews - views;
    }

    /// <summary>
    /// Unlike GetViewsAvailable, this resets the stored count when the day has rolled over, and for
    /// a quest wheel that had views it also resets the quest. It returns whether the views used are
    /// still below MaxViews.
    /// </summary>
    public bool HasViews()
    {
        if (_lastViewTimeStamp <= SVTime.DayStartSeconds()) {
            if(_numViews > 0 && _wheelType == WheelType.QUEST) { // for the quest wheel, we need to reset the quest so it resets names and time, gameboard doesn't reset until the end of the day
                ProtoQuest quest = RewardWheelManager.Instance.GetQuest();
                if (quest != null) {
                    SVQuestManager.Instance.ResetQuest(quest, false);
                }
            }
            _numViews = 0;
        }
        
        return (_numViews < MaxViews);
    }

    /// <summary>
    /// The keys are short names shared with RestoreFromBlobData. Rewards are capped at twelve, and
    /// their amounts are stored as strings.
    /// </summary>
    public BlobSaveDictionary GetBlobDataToSave()
    {
        BlobSaveDictionary data = new BlobSaveDictionary();
        data.Add("lastViewTime", _lastViewTimeStamp);
        data.Add("numViews", _numViews);
        data.Add("lsw", _lastSlotWon);
        data.Add("cs", (int)_currentState);

        // put a limit on the list of rewards
        BlobSaveList probableRewards = new BlobSaveList();

        // i counts down the entries left to write while currentIndex walks the list from the
        // start; with 12 rewards, both run 12 times.
        for(int i = (_rewardsList.Count < NUM_POTENTIAL_REWARDS ? _rewardsList.Count : NUM_POTENTIAL_REWARDS), currentIndex = 0; i > 0; i--, currentIndex++) {
            BlobSaveDictionary rewards = new BlobSaveDictionary();
            foreach(KeyValuePair<string, int> kvp in _rewardsList[currentIndex]) {
                rewards.Add(kvp.Key, kvp.Value.ToString());
            }
            probableRewards.Add( rewards );
        }
        data.Add("prl", probableRewards);
        
        // save probable reward placements
        if(_randRewardsPlacements != null) {
            data.Add("rwp", new BlobSaveList(_randRewardsPlacements.GetEnumerator(), true));
        }

        return data;
    }

    /// <summary>
    /// Keys missing from the data leave the current values in place. The reward list is replaced
    /// only when "prl" is present, and RetryGenerate is cleared only when exactly twelve rewards
    /// are restored.
    /// </summary>
    public void RestoreFromBlobData(Dictionary<string, object> membersAndValues) {
        if (membersAndValues == null)
        {
            return;
        }

        _lastViewTimeStamp = membersAndValues.GetOrDefault<long>("lastViewTime", _lastViewTimeStamp);
        _numViews = membersAndValues.GetOrDefault<int>("numViews", _numViews);
        _lastSlotWon = membersAndValues.GetOrDefault<int>("lsw", _lastSlotWon);
        _currentState = (GameState)(membersAndValues.GetOrDefault<int>("cs", (int)_currentState));

        List<Dictionary<string, object>> rewards = membersAndValues.GetList<Dictionary<string, object>>("prl");
        if (rewards != null) {
            _rewardsList.Clear();
            Dictionary<string, int> rw;
            Dictionary<string, object> kv;
            int len = (rewards.Count < NUM_POTENTIAL_REWARDS ? rewards.Count : NUM_POTENTIAL_REWARDS);
            for(int i = 0; i < len; i++) {
                rw = new Dictionary<string, int>();
                kv = rewards[i];
                foreach(KeyValuePair<string, object> odPair in kv) {
                    // Convert.ToInt32 accepts the string amounts that GetBlobDataToSave writes.
                    rw[odPair.Key] = Convert.ToInt32(odPair.Value);
                }
                _rewardsList.Add(rw);
            }
            if(_rewardsList.Count == NUM_POTENTIAL_REWARDS) {
                _retryGenerate = false;
            } else {
                _retryGenerate = true;
            }
        }

        // Without saved placements, they are rebuilt from the arrays in their current order, with
        // no new shuffle.
        _randRewardsPlacements = membersAndValues.GetList<int>("rwp");
        if(_randRewardsPlacements == null) {
            GenerateRewardPlacements();
        }
    }   

    public bool RetryGenerate {
        get { return _retryGenerate; }
    }
}
