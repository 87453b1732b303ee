/*
 * Deals cards from weighted decks described by ProtoDeckOfCards records, in an order fixed by a
 * seed so that coming cards can be peeked at and counted ahead of time. DecksOfCardsManager builds
 * one CardDeck per record in Start and generates each deck's cycle when GameDidLoad fires. It
 * routes draw and peek requests by deck id, and saves and restores each deck's seed, size, use
 * count and initialized flag through the user blob. A CardDeck turns each FullCycle step into a
 * roll and maps that roll onto cumulative chance thresholds of the cards that pass their filters.
 * When the use count reaches the deck size, it moves to a new pruned seed. ApplyDeckFix changes
 * both the roll scale and the thresholds, so the two must always be read under the same setting.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using System;

public class DecksOfCardsManager : MonoBehaviour, IUserBlobCallbacks2
{
	/// <summary>
	/// Set only for this exact type and cleared in OnDestroy; CardDeck reads ApplyDeckFix through
	/// it, so decks need a live manager.
	/// </summary>
	public static DecksOfCardsManager Instance;

	SODictionary<CardDeck> decks = new SODictionary<CardDeck>();

	public bool ApplyDeckFix
	{
		get
		{
			// Read from SVProtoDatabase on every access. When true, rolls stay in raw FullCycle
			// units and thresholds are scaled by DeckSize; when false, rolls are divided by
			// DeckSize and thresholds are fractions up to 1.
			return (int)SVProtoDatabase.GetSetting("DeckOfCardsFixShuffle") >= 1;
		}
	}

	public SODictionary<CardDeck> Decks
	{
		get
		{
			return decks;
		}
	}

	public DecksOfCardsManager()
	{
		if (this.GetType() == typeof(DecksOfCardsManager))
		{
			Instance = this;
		}

	}

	void OnDestroy()
	{
		Instance = null;
	}

	public void Awake()
	{
		SVGameManager.Instance.RegisterComponentForUserBlob(this);
	}

	void Start()
	{
		Dictionary<string, ProtoDeckOfCards> decksByID = SVProtoDatabase.GetDataByType<ProtoDeckOfCards>();

		//Load deck(s).
		foreach (KeyValuePair<string, ProtoDeckOfCards> keyValue in decksByID)
		{
			// Each deck starts with the record's deckSize, seed 0 and use count 0.
			// RestoreFromBlobData updates only decks already added here.
			decks.Add(keyValue.Key, new CardDeck(keyValue.Value));
		}

		SVEngineNotifications.GameDidLoad += OnGameDidLoad;
	}

	void OnGameDidLoad()
	{
        // Unsubscribes first, so the decks are generated once per manager.
        SVEngineNotifications.GameDidLoad -= OnGameDidLoad;

		// Generate decks
		foreach (KeyValuePair<string, object> entry in decks)
		{
			CardDeck deck = entry.Value as CardDeck;
			// A deck whose restored use count and seed are both positive is marked initialized
			// here and keeps its seed.
			deck.GenerateDeck();
		}
	}


	public ProtoRandomCard GetNextRoll(string rollKey, bool allowNone = false, bool ignoreCardFilter = false)
	{

		if (decks.ContainsKey(rollKey))
		{
			return decks[rollKey].GetNextCard(allowNone, ignoreCardFilter);
		}
		// An unknown deck id gives null rather than throwing.
		return null;
	}

	public ProtoRandomCard GetCardByRandomChance(string rollKey) {
		if (decks.ContainsKey(rollKey)) {
			return decks[rollKey].GetCardByRandomChance();
		}
		return null;
	}

	public ProtoRandomCard PeekNextRoll(string rollKey, int dist=1, bool allowNone = false, bool ignoreCardFilter = false)
	{

		if (decks.ContainsKey(rollKey))
		{
			return decks[rollKey].PeekNextCard(dist, allowNone, ignoreCardFilter);
		}
		return null;
	}

	public CardDeck GetDeck(string deckId)
	{
		CardDeck deck = null;

		decks.TryGetValue(deckId, out deck);

		return deck;
	}

	/// <summary>
	/// Arguments are unboxed by position, so each must already be the exact type or the cast
	/// throws. A missing manager or deck counts as 0.
	/// </summary>
	public static object GetNumCardItemsInShuffle(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("GetNumCardItemsInShuffle", args, "deckId", "itemId", "startDist", "endDist", "ignoreCardFilter");
		string deckId = (string) args[0];
		string itemId = (string) args[1];
		int startDist = (int) args[2];
		int endDist = (int) args[3];
		bool ignoreCardFilter = (bool) args[4];

		DecksOfCardsManager doc = DecksOfCardsManager.Instance;
		if(doc == null)
		{
			return 0;
		}

		CardDeck deck = doc.GetDeck(deckId);

		if(deck == null)
		{
			return 0;
		}

		return deck.GetNumCardItemsInShuffle(itemId, startDist, endDist, ignoreCardFilter);
	}

	public BlobSaveDictionary GetBlobDataToSave()
	{
		BlobSaveDictionary saveDictionary = new BlobSaveDictionary();
		
		foreach (KeyValuePair<string, object> entry in decks)
		{
			BlobSaveDictionary deckData = new BlobSaveDictionary();
			saveDictionary.Add(entry.Key, deckData);
			CardDeck cardDeck = entry.Value as CardDeck;
			// The short keys rs, ds, uc and i must match the keys read in RestoreFromBlobData.
			deckData.Add("rs", cardDeck.RandomSeed);
			deckData.Add("ds", cardDeck.DeckSize);
			deckData.Add("uc", cardDeck.UseCount);
			deckData.Add("i", cardDeck.Initialized);
		}
		
		return saveDictionary;
	}
	
	public void RestoreFromBlobData(Dictionary<string, object> ht)
	{
		foreach (KeyValuePair<string, object> entry in ht)
		{
			string cardDeckId = entry.Key;
			Dictionary<string, object> cardDeckData = entry.Value as Dictionary<string, object>;
			CardDeck deck = null;
			decks.TryGetValue(cardDeckId, out deck);
			// Saved decks that no longer exist in the proto data are skipped, and missing fields
			// fall back to 0 or false.
			if (deck != null)
			{
				deck.RandomSeed = cardDeckData.GetOrDefault("rs", 0);
				deck.UseCount = cardDeckData.GetOrDefault("uc", 0);
				deck.DeckSize = cardDeckData.GetOrDefault("ds", 0);
				deck.Initialized = cardDeckData.GetOrDefault("i", false); 
			}
		}
	}
}

public class CardDeck
{
	/// <summary>
	/// Built lazily by the cycle property and replaced on every GenerateDeck call.
	/// </summary>
	FullCycle _cycle;
	ProtoDeckOfCards _protoDeck;
	/// <summary>
	/// Can differ from the proto deckSize after a restore, and is reset to the proto value when a
	/// pass ends.
	/// </summary>
	public int DeckSize = 0;
	public int RandomSeed = 0;
	public int UseCount = 0;
	public bool Initialized = false;
	string _icon;

	public CardDeck(ProtoDeckOfCards protoDeck)
	{
		_protoDeck = protoDeck;
		DeckSize = protoDeck.deckSize;
		_icon = protoDeck.icon;
	}

	FullCycle cycle
	{
		get
		{
			if (_cycle == null)
			{
				GenerateDeck();
			}
			return _cycle;
		}
	}

	public ProtoDeckOfCards ProtoDeck
	{
		get
		{
			return _protoDeck;
		}
	}

	public string icon
	{
		get
		{
			return _icon;
		}
	}

	public void GenerateDeck()
	{
		// A deck with a positive use count and a positive seed counts as initialized, so its seed
		// is kept.
		if (!Initialized && UseCount > 0 && RandomSeed > 0)
		{
			Initialized = true;
		}

		if ((!Initialized)
			&& (_protoDeck != null))
		{
			// only get new randomSeed if deck is random
			if (!_protoDeck.isDeterministic)
			{
				// The integer Random.Range excludes its maximum, so the seed falls in 0 to
				// DeckSize - 2. Deterministic decks keep their seed and stay uninitialized, so
				// they take this branch and are pruned again on every call.
				RandomSeed = UnityEngine.Random.Range(0, DeckSize - 1);
				Initialized = true;
			}
			
			// whether or not the deck is random
			// we still want to prune it
			if (_protoDeck.shufflePruneExpression != null)
			{
				PruneShuffleSeed();
			}
		}

		// The current UseCount is passed along with the seed and size.
		_cycle = new FullCycle(RandomSeed, DeckSize, UseCount, !DecksOfCardsManager.Instance.ApplyDeckFix, this.ProtoDeck.customRoll);
	}

	protected ProtoRandomCard GetNextCardInternal(float roll, bool allowNone = false, bool ignoreFilter = false)
	{
		float[] rolls = { roll };
		ProtoRandomCard[] cards = GetNextCardInternal(rolls, allowNone, ignoreFilter);
		return cards[0];
	}

	/// <summary>
	/// Sums the chances of the cards that pass the filter, and counts each chanceGroup once,
	/// through its first card that passes. Filters are not applied when ignoreFilter is set or when
	/// customRoll is positive; those decks filter after drawing instead.
	/// </summary>
	protected float GetAccumulatedChances(bool ignoreFilter, out List<string> groupsUsed)
	{
		groupsUsed = new List<string>();
		float totalChance = 0f;
		foreach (var c in _protoDeck.cards)
		{
			// group filter check and add chance if passed
			if (ignoreFilter == false
				&& this.ProtoDeck.customRoll <= 0
				&& CardPassesFilter(c) == false)
			{
				continue;
			}
			// each chance group counts only once
			if (string.IsNullOrEmpty(c.chanceGroup) == false)
			{
				if (groupsUsed.Contains(c.chanceGroup) == true)
				{
					continue;
				}
				groupsUsed.Add(c.chanceGroup);
			}
			totalChance += c.chance;
		}

		return totalChance;
	}

	public float[] GetCardRolls(bool ignoreFilter)
	{
		List<string> groupsUsed;
		float totalChance = GetAccumulatedChances(ignoreFilter, out groupsUsed);
		int i = -1;
		float[] result = new float[_protoDeck.cards.Length];
		float runningChance = 0f;
		// do chance roll
		for (i = 0; i < _protoDeck.cards.Length; ++i)
		{
			// -1 marks a card that cannot be drawn, and GetNextCardInternal skips it.
			result[i] = -1f;

			ProtoRandomCard card = _protoDeck.cards[i];
			if (ignoreFilter == false
				&& this.ProtoDeck.customRoll <= 0
				&& CardPassesFilter(card) == false)
			{
				continue;
			}
			else
			{
				// the group must still be in the list
				if (string.IsNullOrEmpty(card.chanceGroup) == false)
				{
					// if the group has been used skip this card
					if (groupsUsed.Contains(card.chanceGroup) == false)
					{
						continue;
					}
					// remove its occurence in the group list so the group only gets one chance
					groupsUsed.Remove(card.chanceGroup);
				}
			}
			// Only the first passing card of each group gets a threshold, and the running total
			// ends at totalChance, so the last drawable card gets the top threshold.
			runningChance += card.chance;

			var choice = 0f;
			if (DecksOfCardsManager.Instance.ApplyDeckFix == true)
			{
				// Example with DeckSize 10 and chances 1, 1 and 2 (total 4): the thresholds are
				// 1.5, 4 and 9. With the 0.01 tolerance, integer rolls 0 to 9 map 0 and 1 to the
				// first card, 2 to 4 to the second and 5 to 9 to the third.
				choice = (runningChance * DeckSize) / totalChance - 1;
			}
			else
			{
				// The same chances give the thresholds 0.25, 0.5 and 1.
				choice = runningChance / totalChance;
			}

			result[i] = choice;
		}
		return result;
	}

	protected ProtoRandomCard[] GetNextCardInternal(float[] roll, bool allowNone = false, bool ignoreFilter = false)
	{
		int k = 0;
		var result = new ProtoRandomCard[roll.Length];
		for (k = 0; k < roll.Length; ++k)
		{
			result[k] = null;
		}

		// fix for 0.999999 rolls
		var roundError = 0f;
		// With ApplyDeckFix, a roll up to 0.01 above a threshold still takes that card, so a whole
		// roll that equals a threshold lands on it despite float error. Otherwise the roll must be
		// strictly below the threshold.
		if (DecksOfCardsManager.Instance.ApplyDeckFix == true)
		{
			roundError = 0.01f;
		}

		var currentRoll = -1f;

		var rolls = GetCardRolls(ignoreFilter);

		for (int i = 0; i < rolls.Length; ++i)
		{
			currentRoll = rolls[i];

			if (currentRoll == -1f)
            {
                continue;
            }
            
            var card = _protoDeck.cards[i];

            for (k = 0; k < roll.Length; ++k)
            {
                // Cards are scanned in deck order, and each roll takes the first threshold it does
                // not pass, which gives the cumulative-chance lookup.
                if ((result[k] == null) && (roll[k] - currentRoll < roundError))
                {
                    result[k] = card;
                }
            }

        }

		if (allowNone == false)
		{
			for (k = 0; k < roll.Length; ++k)
			{
				if (result[k] == null)
				{
					// A roll that exceeds every threshold gets the deck's last card, whether or
					// not that card passed the filter.
					result[k] = _protoDeck.cards.Last();
				}
			}
		}

		return result;
	}

	private bool CardPassesFilter(ProtoRandomCard card)
	{
		return card.filterExpression.EvaluateOrDefault(true);
	}

	/// <summary>
	/// Draws without the cycle. It takes a random value up to the sum of the chances times 1000,
	/// collects every card whose scaled chance is at least that value, retries while none qualify,
	/// then shuffles the collected cards and returns one of them. Calling GenerateDeck also
	/// rebuilds the cycle.
	/// </summary>
	public ProtoRandomCard GetCardByRandomChance()
	{
		GenerateDeck();
		IEnumerable<ProtoRandomCard> orderedCards = _protoDeck.cards.OrderBy(card => card.chance);
		List<ProtoRandomCard> usableCards = new List<ProtoRandomCard>();
		int cChanceMult = 1000;
		float maxChanceRoll = _protoDeck.cards.Sum(card => card.chance) * cChanceMult;
		float rand = 0f;
		int loopGuard = 0;
		// Example: with chances 1 and 3, rolls above 3000 retry, rolls from 1000 to 3000 yield
		// only the second card, and lower rolls yield both, so the first card wins 1 time in 6.
		while (usableCards.Count == 0 && loopGuard < cChanceMult)
		{
			rand = UnityEngine.Random.Range(0f, maxChanceRoll);
			foreach (ProtoRandomCard card in orderedCards)
			{
				if (rand <= card.chance * cChanceMult)
				{
					usableCards.Add(card);
				}
			}
			++loopGuard;
			if (loopGuard > cChanceMult)
			{
				usableCards.Add(orderedCards.Last());
			}	
		}
		Shuffle.InPlaceShuffle(usableCards);
		return usableCards.Count > 0 ? usableCards.First() : null;
	}

	private float GetNextRoll(FullCycle fakeCycle = null)
	{
		FullCycle effectiveCycle = (fakeCycle != null) ? fakeCycle : cycle;

		float c = effectiveCycle.NextInt();

		if (DecksOfCardsManager.Instance.ApplyDeckFix == false)
		{
			// The integer step becomes a fraction of DeckSize to match the fractional thresholds.
			c = c / DeckSize;
		}

		return c;
	}

	private float GetPeekRoll(FullCycle fakeCycle = null, int dist = 1)
	{
		// A supplied fakeCycle is peeked instead of the deck's own cycle, which leaves the real
		// position unchanged.
		FullCycle effectiveCycle = (fakeCycle != null) ? fakeCycle : cycle;


		float c = effectiveCycle.PeekInt(dist);

		if (DecksOfCardsManager.Instance.ApplyDeckFix == false)
		{
			c = c / DeckSize;
		}

		return c;
	}

	public ProtoRandomCard GetNextCard(bool allowNone = false, bool ignoreCardFilter = false)
	{
		bool iterate = true;
		int i = 0;
		ProtoRandomCard card = null;
		while (iterate)
		{
			i++;
			iterate = false;
			var c = GetNextRoll();
			card = GetNextCardInternal(c, allowNone, ignoreCardFilter);
			UseCount++;
			// At the end of a pass, the next seed is the old seed shifted by ShuffleRandomSeed and
			// then pruned, and the cycle is rebuilt from use count 0.
			if (UseCount >= DeckSize)
			{
				//Regenerate shuffle order, restarting at 0.
				DeckSize = ProtoDeck.deckSize;
				RandomSeed = ShuffleRandomSeed(RandomSeed);
				PruneShuffleSeed();
				UseCount = 0;
				GenerateDeck();
			}

			// Decks with a positive customRoll skip filtering when thresholds are built, so it
			// happens here. A failing card is dropped and another is drawn, and each draw uses up
			// a card. After deckSize attempts the result is null.
			if (ProtoDeck.customRoll > 0)
			{
				if(!ignoreCardFilter)
				{
					if (!CardPassesFilter(card))
					{
						card = null;
						// guard against infinite loop in case there are no good cards
						if (i < ProtoDeck.deckSize)
						{
							iterate = true;
						}
					}
				}
			}

		}

		return card;
	}

	public float PeekNextRoll(int dist=1)
	{
		float value;
		// Example: with DeckSize 10 and UseCount 7, useA is 2, so distances 1 to 3 stay in this
		// pass and distance 5 becomes dist2 2, the second card of the next pass.
		var useA = DeckSize - 1 - UseCount;

		if (dist > 1 && dist > useA + 1)
		{
			var dist2 = dist - (useA + 1);
			// Predicts the next pass the same way GetNextCard builds it: shifted seed, pruning,
			// proto deckSize and use count 0.
			int newSeed = ShuffleRandomSeed(RandomSeed);

			// prune shuffle
			newSeed = FakePruneShuffleSeed(newSeed);

			FullCycle fakeCycle = new FullCycle(newSeed, ProtoDeck.deckSize, 0, !DecksOfCardsManager.Instance.ApplyDeckFix, this.ProtoDeck.customRoll);
			value = GetPeekRoll(fakeCycle, dist2);
			// Each further full pass repeats the seed shift and the pruning.
			while (dist2 > ProtoDeck.deckSize)
			{
				dist2 -= ProtoDeck.deckSize;
				newSeed = ShuffleRandomSeed(newSeed);

				// prune shuffle
				newSeed = FakePruneShuffleSeed(newSeed);

				fakeCycle = new FullCycle(newSeed, ProtoDeck.deckSize, 0, !DecksOfCardsManager.Instance.ApplyDeckFix, this.ProtoDeck.customRoll);
				value = GetPeekRoll(fakeCycle, dist2);
			}

		}
		else
		{
			value = GetPeekRoll(null, dist);
		}

		return value;
	}

	public ProtoRandomCard PeekNextCard(int dist=1, bool allowNone = false, bool ignoreCardFilter = false)
	{
		bool iterate = true;
		int i = 0;
		ProtoRandomCard card = null;
		while (iterate)
		{
			iterate = false;
			i++;
			// Each retry peeks one card further, which matches how GetNextCard draws again after a
			// filtered card.
			var c = PeekNextRoll(dist+i-1);
			card = GetNextCardInternal(c, allowNone, ignoreCardFilter);

			if (ProtoDeck.customRoll > 0)
			{
				if(!ignoreCardFilter)
				{
					if (!CardPassesFilter(card))
					{
						card = null;
						// guard against infinite loop in case there are no good cards
						if (i < ProtoDeck.deckSize)
						{
							iterate = true;
						}
					}
				}
			}

		}

		return card;
	}

    /// <summary>
    /// Swaps the seed in only while the prune expression is evaluated, then puts the old seed back.
    /// </summary>
    public bool IsSeedPruned(int seed)
    {
        int oldSeed = RandomSeed;
        RandomSeed = seed;

        bool isPruned = false;
        if (_protoDeck.shufflePruneExpression != null)
        {
            isPruned = !_protoDeck.shufflePruneExpression.EvaluateOrDefault(true);
        }
        RandomSeed = oldSeed;

        return isPruned;
    }

    public List<int> GetPrunedSeeds()
    {
        List<int> prunedSeeds = new List<int>();
        // Checks every seed from 0 to DeckSize - 1.
        for (int i = 0; i < DeckSize; ++i)
        {
            if (IsSeedPruned(i))
            {
                prunedSeeds.Add(i);
            }
        }
        return prunedSeeds;
    }

	private int FakePruneShuffleSeed(int fakeRandomSeed)
	{
		// Runs the pruning on a candidate seed and returns what it settles on, while RandomSeed
		// itself stays unchanged.
		int oldRandomSeed = RandomSeed;
		RandomSeed = fakeRandomSeed;
		PruneShuffleSeed();
		fakeRandomSeed = RandomSeed;
		RandomSeed = oldRandomSeed;

		return fakeRandomSeed;
	}

	private void PruneShuffleSeed()
	{
		if (_protoDeck.shufflePruneExpression == null)
		{
			return;
		}

        List<int> triedSeeds = new List<int>();
        // Allows 2 * DeckSize steps. The first DeckSize + 1 steps use ShuffleRandomSeed, which
        // reaches only some seeds when the card count and DeckSize share a factor (4 cards and
        // size 10 from 0 visit only 0, 4, 8, 2 and 6). The later steps go up by 1 so the rest are
        // reached.
        int maxSeedsToTry = DeckSize * 2;
        int numSeedsTried = 0;

		bool toRemove = !_protoDeck.shufflePruneExpression.EvaluateOrDefault(true);
        triedSeeds.Add(RandomSeed);

		// Prunes based upon the shufflePruneExpression being set in the card-deck table

		// We continue to reshuffle until we find a seed that passes the shufflePruneExpression or until we have tried to every possible seed
		while (toRemove && numSeedsTried < maxSeedsToTry)
		{
            if (numSeedsTried > DeckSize)
            {
                //Serial incrementing for redundant deck sizes
                RandomSeed++;
                if (RandomSeed > DeckSize - 1)
                {
                    RandomSeed = 0;
                }
            }
            else
            {
                RandomSeed = ShuffleRandomSeed(RandomSeed);
            }
            numSeedsTried++;

            // Seeds already tried are not evaluated again, but they still count toward the limit.
            if(!triedSeeds.Contains(RandomSeed))
            {
                toRemove = !_protoDeck.shufflePruneExpression.EvaluateOrDefault(true);
                if (toRemove)
                {
                    triedSeeds.Add(RandomSeed);
                }
            }
		}

		// When no seed passes, the deck keeps the last seed tried and only a log entry records it.
		if (toRemove)
		{
			SVDebugLog.SplunkLog(string.Concat("PruneShuffleSeed FAILED! All randomSeeds pruned for deck: ", _protoDeck.id));
		}
	}
	private int ShuffleRandomSeed(int oldRandomSeed)
	{
		// Example: seed 7, 4 cards and DeckSize 10 give (7 + 4) % 10 = 1.
		var rand = (oldRandomSeed + _protoDeck.cards.Length) % DeckSize;
		return rand;
	}

	/// <summary>
	/// With the seed and Initialized cleared, GenerateDeck picks a new random seed for
	/// non-deterministic decks.
	/// </summary>
	public void Reset()
	{
		RandomSeed = 0;
		Initialized = false;
		UseCount = 0;
		DeckSize = ProtoDeck.deckSize;
		GenerateDeck();
	}
	
	public ProtoRandomCard[] GetCardsInShuffle(int startDist, int endDist, bool ignoreCardFilter, out float[] rolls, int randomSeed = -1)
	{
		if (ProtoDeck.customRoll > 0)
		{
			SVDebugLog.SplunkLogError(String.Concat("DeckOfCardsManager.GetCardsInShuffle id=", this.ProtoDeck.id," customRoll=",this.ProtoDeck.customRoll.ToString()," > 0 not supported!"));
		}

		if (startDist < 1)
		{
			startDist = 1;
		}

		if (endDist > DeckSize)
		{
			endDist = DeckSize;
		}

		int k = 0;
		int j = 0;
		// Example: startDist 3 and endDist 6 give 4 rolls; a range that is empty after clamping
		// gives 0 rolls and an empty result.
		int numRolls = Math.Max(0, endDist - startDist + 1);
		ProtoRandomCard[] cards = null;
		rolls = new float[numRolls];
		float[] rolls2 = new float[numRolls];

		// MAKE FAKE CYCLE
		int rand = randomSeed;
		if(rand < 0)
		{
			rand = RandomSeed;
		}
		// A separate cycle built from the given seed, or the current one, with use count 0 (j is
		// still 0), so peeking never moves the deck.
		FullCycle fakeCycle = new FullCycle(rand, DeckSize, j, !DecksOfCardsManager.Instance.ApplyDeckFix, this.ProtoDeck.customRoll);

		// GET PEEK ROLLS
		float rollDenom = 1f;
		if (DecksOfCardsManager.Instance.ApplyDeckFix == false)
		{
			rollDenom = DeckSize;
		}

		// GET ROLLS AND COPY FOR USE TO FIND CARDS L8R. 
		for (k = startDist; k <= endDist; ++k)
		{
			// rolls returns the values to the caller, and rolls2 is the copy passed to
			// GetNextCardInternal.
			rolls[j] = fakeCycle.PeekInt(k) / rollDenom;
			rolls2[j] = rolls[j];
			++j;
		}

		// GET SHUFFLE CARDS
		cards = GetNextCardInternal(rolls2, true, ignoreCardFilter);

		return cards;
	}

	public int GetNumCardItemsInShuffle(string itemId, int startDist, int endDist, bool ignoreCardFilter, int randomSeed = -1)
	{
		int numCards = 0;

		if (startDist < 1)
		{
			startDist = 1;
		}

		if (endDist > DeckSize)
		{
			endDist = DeckSize;
		}

		float[] rolls = null;
		ProtoRandomCard[] cards = GetCardsInShuffle(startDist, endDist, ignoreCardFilter, out rolls, randomSeed);
		foreach (ProtoRandomCard card in cards)
		{
			// Null entries from unmatched rolls are skipped.
			if (card != null && card.item == itemId)
			{
				++numCards;
			}
		}
		return numCards;
	}
}
