/*
 * Keeps per-player engagement statistics. It listens for mill and crop collections, crafting jobs
 * and currency changes, and feeds each event into two kinds of time-bucketed trackers: an
 * exponentially decaying average and a rolling average over a fixed number of periods. Neither
 * tracker uses a timer; each rolls its period over on the next call that touches it, by comparing
 * the game clock SVDateTime.Now with a stored NextRollover. Changes request a user-blob save, and
 * GetBlobDataToSave and RestoreFromBlobData write and read every tracker under fixed keys that
 * must stay matched. Rolling-average rollovers are passed on to StatManager and to a static event,
 * and static expression functions expose an engagement level and a few averages.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// One scene instance is published through the static Instance. The static functions at the end
/// read from it and fall back to default results when it is absent.
/// </summary>
public class EngagementTracker : MonoBehaviour, IUserBlobCallbacks2, IUserBlobCallbacksBase, IUserBlobCallbacksSimple
{
    /// <summary>
    /// Holds a decaying average of a per-period quantity. Samples collect in Accumulation during
    /// the current period. At rollover they are folded into PreviousAverage with weight Weight, and
    /// older history fades so that after DropOffTime only about 1% of it remains.
    /// </summary>
    public class ExponentialPeriodicAverage
    {
        private readonly bool StrictlyIncrementing;

        private readonly TimeSpan Period;

        private readonly TimeSpan DropOffTime;

        private readonly double Weight;

        private readonly bool DoNotSaveToBlob;

        /// <summary>
        /// Weight given to the current period when CurrentAverage blends it with PreviousAverage.
        /// It is Period/DropOffTime, so a 1-day period with a 14-day drop-off gives 1/14 ≈ 0.071,
        /// and a 7-day period gives 0.5.
        /// </summary>
        private readonly double accWeight;

        /// <summary>
        /// Average as of the last rollover; RestoreFromBlobData reloads it from the blob.
        /// </summary>
        public double PreviousAverage;

        /// <summary>
        /// Total of the current period. When StrictlyIncrementing is false, Set can overwrite it
        /// with a level such as a stock count instead of a running sum.
        /// </summary>
        public double Accumulation;

        /// <summary>
        /// Null until the first rollover check. That first check treats the rollover as due now,
        /// which starts the first period.
        /// </summary>
        public DateTime? NextRollover;

        /// <summary>
        /// Reads can have side effects: reading first forces any pending rollover and, for a
        /// tracker that is not strictly incrementing, also requests a save.
        /// </summary>
        public double CurrentAverage
        {
            get
            {
                // An increment of zero runs the rollover check and clears Accumulation if a period
                // ended. For a strictly incrementing tracker nothing is added and no save is
                // requested.
                Increment(0.0);
                if (StrictlyIncrementing)
                {
                    // A null NextRollover can only occur here if the Increment call above did not
                    // set it, so this mostly guards the computation.
                    DateTime dateTime = ((!NextRollover.HasValue) ? SVDateTime.Now : NextRollover.Value);
                    // Computes the fraction of the current period that has elapsed, clamped to
                    // 0..1. Example with a 1-day period and 18 hours left: 1 - 18/24 = 0.25.
                    double elapsedFraction = Math.Min(1.0, Math.Max(0.0, 1.0 - (dateTime - SVDateTime.Now).TotalSeconds / Period.TotalSeconds));
                    // Scales the partial period up to a full-period estimate. With 0.25 elapsed
                    // and Accumulation 10 it projects 40, then returns 40/14 + 13/14 of
                    // PreviousAverage. During the first 1% of a period (about 14 minutes of a day)
                    // the projection would be too noisy, so only PreviousAverage is returned.
                    if (elapsedFraction > 0.01)
                    {
                        return accWeight * (Accumulation / elapsedFraction) + (1.0 - accWeight) * PreviousAverage;
                    }
                    return PreviousAverage;
                }
                // Non-incrementing trackers treat Accumulation as a current level, so it is
                // blended without projection.
                return accWeight * Accumulation + (1.0 - accWeight) * PreviousAverage;
            }
        }

        public ExponentialPeriodicAverage(bool strictlyIncrementing, TimeSpan period, TimeSpan dropOffTime, bool doNotSaveToBlob)
        {
            StrictlyIncrementing = strictlyIncrementing;
            Period = period;
            DropOffTime = dropOffTime;
            DoNotSaveToBlob = doNotSaveToBlob;
            // Weight = 1 - 0.01^(Period/DropOffTime). For 1 day over 14 days, 0.01^(1/14) ≈ 0.720,
            // so Weight ≈ 0.280, and after 14 periods the old average keeps 0.72^14 ≈ 0.01 of its
            // weight. For 7 days over 14 days, Weight = 1 - 0.1 = 0.9.
            Weight = 1.0 - Math.Pow(1.0 / 100.0, period.TotalSeconds / dropOffTime.TotalSeconds);
            accWeight = Period.TotalSeconds / DropOffTime.TotalSeconds;
        }

        /// <summary>
        /// Returns true when a period ended and PreviousAverage was updated. It does not clear
        /// Accumulation; callers decide what to do with it.
        /// </summary>
        private bool CheckForRollover()
        {
            DateTime dateTime = ((!NextRollover.HasValue) ? SVDateTime.Now : NextRollover.Value);
            if (SVDateTime.Now >= dateTime)
            {
                // Counts how many periods have passed, including the one that just ended. A
                // rollover exactly on time gives 1, and one half a period late gives 1.5. The old
                // average then decays by (1 - Weight) raised to that power, while the single
                // Accumulation still gets weight Weight.
                double num = (SVDateTime.Now - dateTime + Period).TotalSeconds / Period.TotalSeconds;
                // The previous average's factor shrinks toward 0 as more periods are missed. At
                // exactly one period it is 1 - Weight, the complement of the new sample's weight.
                double num2 = Math.Pow(1.0 - Weight, num);
                // The first rollover, with NextRollover null, uses the exponent 1. With
                // PreviousAverage 0 and Accumulation 0 the average stays 0.
                PreviousAverage = Weight * Accumulation + num2 * PreviousAverage;
                // The next boundary is measured from now rather than from the missed boundary, so
                // a late check shifts the period schedule.
                NextRollover = SVDateTime.Now + Period;
                if (!DoNotSaveToBlob)
                {
                    SVGameManager.RequestSaveUserBlob();
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Replaces Accumulation with a level reading. After a rollover the old Accumulation is not
        /// zeroed first, and a save is requested only when the value actually changes.
        /// </summary>
        public void Set(double sample)
        {
            CheckForRollover();
            if (Accumulation != sample)
            {
                Accumulation = sample;
                if (!DoNotSaveToBlob)
                {
                    SVGameManager.RequestSaveUserBlob();
                }
            }
        }

        /// <summary>
        /// Adds a sample to the current period. Strictly incrementing trackers ignore zero and
        /// negative samples; other trackers accept any sign, including zero, which still requests a
        /// save.
        /// </summary>
        public void Increment(double sample)
        {
            // The order matters: the rollover must fold the finished period into PreviousAverage
            // before Accumulation is reset. Otherwise the sample would be counted in the old
            // period.
            if (CheckForRollover())
            {
                Accumulation = 0.0;
            }
            if (!StrictlyIncrementing || sample > 0.0)
            {
                Accumulation += sample;
                if (!DoNotSaveToBlob)
                {
                    SVGameManager.RequestSaveUserBlob();
                }
            }
        }

        /// <summary>
        /// Returns null when the tracker is not persisted. NextRollover is stored as ticks and
        /// omitted while still null.
        /// </summary>
        public BlobSaveDictionary GetBlobDataToSave()
        {
            if (DoNotSaveToBlob)
            {
                return null;
            }
            BlobSaveDictionary blobSaveDictionary = new BlobSaveDictionary();
            blobSaveDictionary.Add("avg", PreviousAverage);
            blobSaveDictionary.Add("acc", Accumulation);
            if (NextRollover.HasValue)
            {
                blobSaveDictionary.Add("nr", NextRollover.Value.Ticks);
            }
            return blobSaveDictionary;
        }

        /// <summary>
        /// A null section leaves the tracker unchanged, and a missing key keeps that member's
        /// current value. No rollover is applied here; the next Increment, Set or CurrentAverage
        /// read catches up with the time passed since the save.
        /// </summary>
        public void RestoreFromBlobData(Dictionary<string, object> membersAndValues)
        {
            if (membersAndValues == null)
            {
                return;
            }
            PreviousAverage = membersAndValues.GetOrDefault("avg", PreviousAverage);
            Accumulation = membersAndValues.GetOrDefault("acc", Accumulation);
            if (membersAndValues.ContainsKey("nr"))
            {
                // Rebuilds the DateTime from its saved ticks. A missing "nr" key leaves
                // NextRollover as it was.
                NextRollover = new DateTime(membersAndValues.GetOrDefault("nr", 0L));
            }
        }
    }

    /// <summary>
    /// Signature of the static tracker-wide event raised with a rolling average's Name and its
    /// PreviousAverage.
    /// </summary>
    public delegate void RollingAverageRolloverHandler(string name, double average);

    /// <summary>
    /// Keeps a per-period count together with a history of up to RollingAveragePeriods finished
    /// periods. PreviousAverage is the plain mean of that history, and OnRollover fires each time
    /// one or more periods close.
    /// </summary>
    public class RollingAverage
    {
        public delegate void RolloverHandler(RollingAverage average);

        public readonly string Name;

        private readonly bool StrictlyIncrementing;

        private readonly TimeSpan Period;

        private readonly int RollingAveragePeriods;

        private readonly bool DoNotSaveToBlob;

        /// <summary>
        /// previousAverage and previousTotal are derived from totalsHistory by UpdateHistorySummary
        /// and are not saved. RestoreFromBlobData recomputes them.
        /// </summary>
        private double previousAverage;

        private long previousTotal;

        private int currentTotal;

        /// <summary>
        /// Ordered oldest first; new periods are appended and the oldest are removed from index 0.
        /// </summary>
        private List<int> totalsHistory = new List<int>();

        public DateTime? NextRollover;

        public double PreviousAverage
        {
            get
            {
                return previousAverage;
            }
        }

        public long PreviousTotal
        {
            get
            {
                return previousTotal;
            }
        }

        public int CurrentTotal
        {
            get
            {
                return currentTotal;
            }
        }

        /// <summary>
        /// Raised after each rollover, including a full reset, once the summary values are updated.
        /// </summary>
        public event RolloverHandler OnRollover;

        public RollingAverage(string name, bool strictlyIncrementing, TimeSpan period, int rollingAveragePeriods, bool doNotSaveToBlob)
        {
            Name = name;
            StrictlyIncrementing = strictlyIncrementing;
            Period = period;
            RollingAveragePeriods = rollingAveragePeriods;
            DoNotSaveToBlob = doNotSaveToBlob;
        }

        public void RaiseRollover()
        {
            if (this.OnRollover != null)
            {
                this.OnRollover(this);
            }
        }

        /// <summary>
        /// Advances NextRollover and moves completed periods into the history. It runs at the start
        /// of every mutator and before saving, so counts always land in the correct period.
        /// </summary>
        private void AdjustForRollover()
        {
            DateTime now = SVDateTime.Now;
            if (!NextRollover.HasValue)
            {
                // The first call only schedules a boundary. Nothing is recorded and no event
                // fires.
                NextRollover = now + Period;
            }
            else if (NextRollover.Value < now)
            {
                // Counts whole periods passed, rounded up. Example with a 1-day period: a boundary
                // at 10:00 checked at 13:00 the next day is 27 h late, so 27/24 = 1.125 rounds up
                // to 2. The new boundary is then the following 10:00, which lies ahead of now. A
                // check exactly at the boundary does not roll over, because the comparison is
                // strict.
                int periodsPassed = (int)Math.Ceiling(now.Subtract(NextRollover.Value).TotalSeconds / Period.TotalSeconds);
                // The boundary advances in whole periods from the old one, so the schedule keeps
                // its time of day.
                NextRollover = NextRollover.Value + TimeSpan.FromTicks(Period.Ticks * periodsPassed);
                // When more periods passed than the history holds, nothing recorded survives. The
                // history becomes RollingAveragePeriods zeros and the summary is set to zero
                // directly.
                if (periodsPassed > RollingAveragePeriods)
                {
                    currentTotal = 0;
                    previousTotal = 0L;
                    previousAverage = 0.0;
                    totalsHistory = new List<int>(new int[RollingAveragePeriods]);
                }
                else
                {
                    // The just-finished period gets the current count. Each further skipped period
                    // is recorded as zero; with periodsPassed 2, one zero is added.
                    totalsHistory.Add(currentTotal);
                    currentTotal = 0;
                    if (periodsPassed > 1)
                    {
                        totalsHistory.AddRange(new int[periodsPassed - 1]);
                    }
                    // Trims from the front so that only the newest RollingAveragePeriods entries
                    // remain.
                    while (totalsHistory.Count > RollingAveragePeriods)
                    {
                        totalsHistory.RemoveAt(0);
                    }
                    UpdateHistorySummary();
                }
                RaiseRollover();
            }
        }

        /// <summary>
        /// Sums the history into previousTotal and divides by the entries actually present. Before
        /// the history fills, the mean covers fewer periods: [4, 6] gives a total of 10 and an
        /// average of 5. An empty history gives 0.
        /// </summary>
        private void UpdateHistorySummary()
        {
            previousTotal = 0L;
            foreach (int item in totalsHistory)
            {
                previousTotal += item;
            }
            previousAverage = ((totalsHistory.Count > 0) ? ((double)previousTotal / (double)totalsHistory.Count) : 0.0);
        }

        /// <summary>
        /// A delta of zero is ignored. Strictly incrementing trackers also drop negative deltas,
        /// though the rollover step still runs.
        /// </summary>
        public void Increment(int delta = 1)
        {
            AdjustForRollover();
            if (delta != 0 && (!StrictlyIncrementing || delta >= 0))
            {
                currentTotal += delta;
                if (!DoNotSaveToBlob)
                {
                    SVGameManager.RequestSaveUserBlob();
                }
            }
        }

        /// <summary>
        /// Overwrites the current period's count with no sign check, even for strictly incrementing
        /// trackers.
        /// </summary>
        public void Set(int value)
        {
            AdjustForRollover();
            currentTotal = value;
            if (!DoNotSaveToBlob)
            {
                SVGameManager.RequestSaveUserBlob();
            }
        }

        /// <summary>
        /// Seeds the average to the given value after any pending rollover and clears the current
        /// period.
        /// </summary>
        public void SetAverage(int value)
        {
            AdjustForRollover();
            previousAverage = value;
            // Computed in long, so value times the period count cannot overflow int.
            previousTotal = (long)value * (long)RollingAveragePeriods;
            currentTotal = 0;
            // The history is filled with zeros, so the seeded average and total last only until
            // UpdateHistorySummary next recomputes them from the history, at the next rollover or
            // restore.
            totalsHistory = new List<int>(new int[RollingAveragePeriods]);
            if (!DoNotSaveToBlob)
            {
                SVGameManager.RequestSaveUserBlob();
            }
        }

        /// <summary>
        /// Rolls over first, so the saved history matches the current time. Because of this, saving
        /// can raise OnRollover.
        /// </summary>
        public BlobSaveDictionary GetBlobDataToSave()
        {
            if (DoNotSaveToBlob)
            {
                return null;
            }
            AdjustForRollover();
            BlobSaveDictionary blobSaveDictionary = new BlobSaveDictionary();
            // A zero current count is left out. On restore a missing "ct" keeps the in-memory
            // currentTotal.
            if (currentTotal != 0)
            {
                blobSaveDictionary.Add("ct", currentTotal);
            }
            if (totalsHistory.Count > 0)
            {
                blobSaveDictionary.Add("th", new BlobSaveList(totalsHistory.GetEnumerator(), true));
            }
            if (NextRollover.HasValue)
            {
                blobSaveDictionary.Add("nr", NextRollover.Value.Ticks);
            }
            return blobSaveDictionary;
        }

        /// <summary>
        /// Restores the history and boundary, then catches up on the time passed since the save,
        /// and only then rebuilds the summary.
        /// </summary>
        public void RestoreFromBlobData(Dictionary<string, object> dict)
        {
            if (dict == null)
            {
                return;
            }
            // The history is cleared even when "th" is absent, so a section without history
            // restores to an empty history.
            currentTotal = dict.GetOrDefault("ct", currentTotal);
            totalsHistory.Clear();
            List<object> list = dict.GetList<object>("th");
            if (list != null)
            {
                foreach (object item in list)
                {
                    int result = 0;
                    if (item != null)
                    {
                        // Entries are parsed from their text form, so numbers of any boxed type
                        // are read. A null or unparsable entry becomes 0.
                        int.TryParse(item.ToString(), out result);
                    }
                    totalsHistory.Add(result);
                }
            }
            if (dict.ContainsKey("nr"))
            {
                NextRollover = new DateTime(dict.GetOrDefault("nr", 0L));
            }
            // This may append periods, trim and raise OnRollover. If no rollover happens, the
            // summary is computed on the next line instead.
            AdjustForRollover();
            UpdateHistorySummary();
        }
    }

    public static EngagementTracker Instance;

    /// <summary>
    /// The static trackers' settings. Static initializers run in the order written, so
    /// numRollingAveragePeriods must come before dropOffTime, which is derived from it as 14 days.
    /// </summary>
    public static TimeSpan rollingAveragePeriod = TimeSpan.FromDays(1.0);

    public static int numRollingAveragePeriods = 14;

    public static TimeSpan dropOffTime = TimeSpan.FromDays(numRollingAveragePeriods);

    /// <summary>
    /// Starts at DateTime.MinValue, so the first Update samples storage at once.
    /// </summary>
    private DateTime nextRefresh;

    /// <summary>
    /// Each exponential tracker here saves to the blob and, except ItemsInStorage, is strictly
    /// incrementing: negative currency deltas are dropped.
    /// </summary>
    public ExponentialPeriodicAverage MillActionsPerDay = new ExponentialPeriodicAverage(true, rollingAveragePeriod, dropOffTime, false);

    public ExponentialPeriodicAverage CropActionsPerDay = new ExponentialPeriodicAverage(true, rollingAveragePeriod, dropOffTime, false);

    public ExponentialPeriodicAverage CraftActionsPerDay = new ExponentialPeriodicAverage(true, rollingAveragePeriod, dropOffTime, false);

    public ExponentialPeriodicAverage XpGainedPerDay = new ExponentialPeriodicAverage(true, rollingAveragePeriod, dropOffTime, false);

    public ExponentialPeriodicAverage ClearingPartsGainedPerDay = new ExponentialPeriodicAverage(true, rollingAveragePeriod, dropOffTime, false);

    public ExponentialPeriodicAverage BoathousePartsGainedPerDay = new ExponentialPeriodicAverage(true, rollingAveragePeriod, dropOffTime, false);

    public ExponentialPeriodicAverage SiloPartsGainedPerDay = new ExponentialPeriodicAverage(true, rollingAveragePeriod, dropOffTime, false);

    public ExponentialPeriodicAverage CoinGainedPerDay = new ExponentialPeriodicAverage(true, rollingAveragePeriod, dropOffTime, false);

    public ExponentialPeriodicAverage GemGainedPerDay = new ExponentialPeriodicAverage(true, rollingAveragePeriod, dropOffTime, false);

    /// <summary>
    /// Not strictly incrementing, because Update stores the current barn-plus-silo count with Set
    /// rather than summing events.
    /// </summary>
    public ExponentialPeriodicAverage ItemsInStoragePerDay = new ExponentialPeriodicAverage(false, rollingAveragePeriod, dropOffTime, false);

    public ExponentialPeriodicAverage WeeklyChallengePointsPerDay = new ExponentialPeriodicAverage(true, rollingAveragePeriod, dropOffTime, false);

    /// <summary>
    /// Uses a 7-day period with the same 14-day drop-off, so Weight is 0.9 and the current week's
    /// projection gets half the weight in CurrentAverage.
    /// </summary>
    public ExponentialPeriodicAverage SessionsPerWeek = new ExponentialPeriodicAverage(true, TimeSpan.FromDays(7.0), dropOffTime, false);

    /// <summary>
    /// Each Name is both the key under which the tracker is saved and the name passed on at
    /// rollover, so changing it orphans saved data.
    /// </summary>
    public RollingAverage MillActionsRollingAverage = new RollingAverage("mad_v2", true, rollingAveragePeriod, numRollingAveragePeriods, false);

    public RollingAverage CropActionsRollingAverage = new RollingAverage("crd_v2", true, rollingAveragePeriod, numRollingAveragePeriods, false);

    public RollingAverage CraftActionsRollingAverage = new RollingAverage("cad_v2", true, rollingAveragePeriod, numRollingAveragePeriods, false);

    public RollingAverage XpGainedRollingAverage = new RollingAverage("xpd_v2", true, rollingAveragePeriod, numRollingAveragePeriods, false);

    public RollingAverage ClearingPartsGainedRollingAverage = new RollingAverage("clpd_v2", true, rollingAveragePeriod, numRollingAveragePeriods, false);

    public RollingAverage BoathousePartsGainedRollingAverage = new RollingAverage("bhpd_v2", true, rollingAveragePeriod, numRollingAveragePeriods, false);

    public RollingAverage SiloPartsGainedRollingAverage = new RollingAverage("sipd_v2", true, rollingAveragePeriod, numRollingAveragePeriods, false);

    public RollingAverage ExpansionPartsGainedRollingAverage = new RollingAverage("exp_v2", true, rollingAveragePeriod, numRollingAveragePeriods, false);

    public RollingAverage SanddollarsGainedRollingAverage = new RollingAverage("sand_v2", true, rollingAveragePeriod, numRollingAveragePeriods, false);

    public RollingAverage CrystalsGainedRollingAverage = new RollingAverage("crys_v2", true, rollingAveragePeriod, numRollingAveragePeriods, false);

    public RollingAverage SunshineGainedRollingAverage = new RollingAverage("sun_v2", true, rollingAveragePeriod, numRollingAveragePeriods, false);

    public RollingAverage CoinGainedRollingAverage = new RollingAverage("cpd_v2", true, rollingAveragePeriod, numRollingAveragePeriods, false);

    public RollingAverage GemGainedRollingAverage = new RollingAverage("gpd_v2", true, rollingAveragePeriod, numRollingAveragePeriods, false);

    public RollingAverage ItemsInStorageRollingAverage = new RollingAverage("isd_v2", true, rollingAveragePeriod, numRollingAveragePeriods, false);

    public RollingAverage WeeklyChallengeRollingAverage = new RollingAverage("wrr_v2", true, rollingAveragePeriod, numRollingAveragePeriods, false);

    public RollingAverage SessionsPerWeekRollingAverage = new RollingAverage("ses_v2", true, TimeSpan.FromDays(7.0), numRollingAveragePeriods, false);

    public static event RollingAverageRolloverHandler OnRollingAverageRollover;

    /// <summary>
    /// Only an exact EngagementTracker becomes Instance, so a subclass instance never replaces it.
    /// </summary>
    public EngagementTracker()
    {
        if (GetType() == typeof(EngagementTracker))
        {
            Instance = this;
        }
    }

    public static void RaiseRollingAverageRollover(string name, double average)
    {
        if (EngagementTracker.OnRollingAverageRollover != null)
        {
            EngagementTracker.OnRollingAverageRollover(name, average);
        }
    }

    /// <summary>
    /// Registers with the user-blob system, then hooks the game events that drive the trackers and
    /// the rollover forwarding. OnDestroy removes the same handlers.
    /// </summary>
    public void Awake()
    {
        SVGameManager.Instance.RegisterComponentForUserBlob(this, null, false);
        MillStage.ObjectCollected += MillStage_ObjectCollected;
        GenericCropStage.ObjectCollected += GenericCropStage_ObjectCollected;
        CraftingManager.CraftingJobCollected += CraftingManager_CraftingJobCollected;
        // Adding a crafting job and collecting one both count as a craft action, through the same
        // handler.
        CraftingManager.CraftingJobAdded += CraftingManager_CraftingJobCollected;
        SVEngineNotifications.ResourceChanged += SVEngineNotifications_ResourceChanged;
        MillActionsRollingAverage.OnRollover += HandleRollingAverageRollover;
        CropActionsRollingAverage.OnRollover += HandleRollingAverageRollover;
        CraftActionsRollingAverage.OnRollover += HandleRollingAverageRollover;
        XpGainedRollingAverage.OnRollover += HandleRollingAverageRollover;
        CoinGainedRollingAverage.OnRollover += HandleRollingAverageRollover;
        GemGainedRollingAverage.OnRollover += HandleRollingAverageRollover;
        ClearingPartsGainedRollingAverage.OnRollover += HandleRollingAverageRollover;
        BoathousePartsGainedRollingAverage.OnRollover += HandleRollingAverageRollover;
        SiloPartsGainedRollingAverage.OnRollover += HandleRollingAverageRollover;
        ExpansionPartsGainedRollingAverage.OnRollover += HandleRollingAverageRollover;
        SanddollarsGainedRollingAverage.OnRollover += HandleRollingAverageRollover;
        CrystalsGainedRollingAverage.OnRollover += HandleRollingAverageRollover;
        SunshineGainedRollingAverage.OnRollover += HandleRollingAverageRollover;
        ItemsInStorageRollingAverage.OnRollover += HandleRollingAverageRollover;
        WeeklyChallengeRollingAverage.OnRollover += HandleRollingAverageRollover;
    }

    /// <summary>
    /// Clears Instance and unhooks the static events, so a destroyed tracker no longer receives
    /// game events.
    /// </summary>
    private void OnDestroy()
    {
        Instance = null;
        MillStage.ObjectCollected -= MillStage_ObjectCollected;
        GenericCropStage.ObjectCollected -= GenericCropStage_ObjectCollected;
        CraftingManager.CraftingJobCollected -= CraftingManager_CraftingJobCollected;
        CraftingManager.CraftingJobAdded -= CraftingManager_CraftingJobCollected;
        SVEngineNotifications.ResourceChanged -= SVEngineNotifications_ResourceChanged;
        MillActionsRollingAverage.OnRollover -= HandleRollingAverageRollover;
        CropActionsRollingAverage.OnRollover -= HandleRollingAverageRollover;
        CraftActionsRollingAverage.OnRollover -= HandleRollingAverageRollover;
        XpGainedRollingAverage.OnRollover -= HandleRollingAverageRollover;
        CoinGainedRollingAverage.OnRollover -= HandleRollingAverageRollover;
        GemGainedRollingAverage.OnRollover -= HandleRollingAverageRollover;
        ClearingPartsGainedRollingAverage.OnRollover -= HandleRollingAverageRollover;
        BoathousePartsGainedRollingAverage.OnRollover -= HandleRollingAverageRollover;
        SiloPartsGainedRollingAverage.OnRollover -= HandleRollingAverageRollover;
        ExpansionPartsGainedRollingAverage.OnRollover -= HandleRollingAverageRollover;
        SanddollarsGainedRollingAverage.OnRollover -= HandleRollingAverageRollover;
        CrystalsGainedRollingAverage.OnRollover -= HandleRollingAverageRollover;
        SunshineGainedRollingAverage.OnRollover -= HandleRollingAverageRollover;
        ItemsInStorageRollingAverage.OnRollover -= HandleRollingAverageRollover;
        WeeklyChallengeRollingAverage.OnRollover -= HandleRollingAverageRollover;
    }

    /// <summary>
    /// Reports the rollover to StatManager when one exists, then raises the static event in either
    /// case. Both receive the average recomputed after the rollover.
    /// </summary>
    private void HandleRollingAverageRollover(RollingAverage average)
    {
        if (StatManager.Instance != null)
        {
            StatManager.Instance.TrackEngagementRollover(average.Name, average.PreviousAverage);
        }
        RaiseRollingAverageRollover(average.Name, average.PreviousAverage);
    }

    private void MillStage_ObjectCollected(MillStage stage, string itemId)
    {
        MillActionsPerDay.Increment(1.0);
        MillActionsRollingAverage.Increment(1);
    }

    private void GenericCropStage_ObjectCollected(GenericCropStage stage, string itemId)
    {
        CropActionsPerDay.Increment(1.0);
        CropActionsRollingAverage.Increment(1);
    }

    private void CraftingManager_CraftingJobCollected(CraftingJob job)
    {
        CraftActionsPerDay.Increment(1.0);
        CraftActionsRollingAverage.Increment(1);
    }

    /// <summary>
    /// Only the "currency" inventory is tracked. For parts, the exponential trackers count receipt
    /// events while the rolling averages add the amount: gaining 3 Nails adds 1 to
    /// SiloPartsGainedPerDay and 3 to SiloPartsGainedRollingAverage.
    /// </summary>
    private void SVEngineNotifications_ResourceChanged(string inventoryName, string itemName, int amount, int delta, bool updateHud = true)
    {
        if (inventoryName != "currency")
        {
            return;
        }
        // Part categories are checked only for gains. The first matching branch wins, so an item
        // counts toward at most one category.
        if (delta > 0)
        {
            if (itemName == "Shovel" || itemName == "Mallet" || itemName == "Saw")
            {
                // Each name must match exactly, including case.
                ClearingPartsGainedPerDay.Increment(1.0);
                ClearingPartsGainedRollingAverage.Increment(delta);
            }
            else if (itemName == "Nail" || itemName == "Rope" || itemName == "Pulley")
            {
                SiloPartsGainedPerDay.Increment(1.0);
                SiloPartsGainedRollingAverage.Increment(delta);
            }
            else if (itemName == "Anchor" || itemName == "Life_Ring" || itemName == "Plank")
            {
                BoathousePartsGainedPerDay.Increment(1.0);
                BoathousePartsGainedRollingAverage.Increment(delta);
            }
            else if (itemName == "Compass" || itemName == "Signet_Ring" || itemName == "Survival_Kit")
            {
                ExpansionPartsGainedRollingAverage.Increment(delta);
            }
            else if (itemName == "Sand_Dollar_Common" || itemName == "Sand_Dollar_Uncommon" || itemName == "Sand_Dollar_Rare")
            {
                SanddollarsGainedRollingAverage.Increment(delta);
            }
            else if (itemName == "Crystal_Blue" || itemName == "Crystal_Purple" || itemName == "Crystal_Orange")
            {
                CrystalsGainedRollingAverage.Increment(delta);
            }
            else if (itemName == "speedseed")
            {
                SunshineGainedRollingAverage.Increment(delta);
            }
        }
        // These checks run regardless of sign. A negative delta is still dropped, because each of
        // these trackers is strictly incrementing.
        if (itemName == "xp")
        {
            XpGainedPerDay.Increment(delta);
            XpGainedRollingAverage.Increment(delta);
        }
        if (itemName == "coin")
        {
            CoinGainedPerDay.Increment(delta);
            CoinGainedRollingAverage.Increment(delta);
        }
        if (itemName == "key")
        {
            GemGainedPerDay.Increment(delta);
            GemGainedRollingAverage.Increment(delta);
        }
        if (itemName == "Weekly_Challenge_Points")
        {
            WeeklyChallengePointsPerDay.Increment(delta);
            WeeklyChallengeRollingAverage.Increment(delta);
        }
    }

    /// <summary>
    /// Samples storage at most once every 10 seconds instead of every frame. When
    /// FarmStorageManager is absent the sample is skipped, but the timer still advances.
    /// </summary>
    private void Update()
    {
        if (SVDateTime.Now >= nextRefresh)
        {
            if (FarmStorageManager.Instance != null)
            {
                int totalItemsCount = FarmStorageManager.Instance.GetTotalItemsCount(FarmStorageType.Barn);
                int totalItemsCount2 = FarmStorageManager.Instance.GetTotalItemsCount(FarmStorageType.Silo);
                ItemsInStoragePerDay.Set(totalItemsCount + totalItemsCount2);
            }
            // The interval is measured from now, so a long frame gap does not trigger repeated
            // samples.
            nextRefresh = SVDateTime.Now.AddSeconds(10.0);
        }
    }

    /// <summary>
    /// Exponential trackers use short fixed keys, and rolling averages use their Name. Saving each
    /// rolling average first applies any pending rollover, so building this dictionary can raise
    /// rollover events.
    /// </summary>
    public BlobSaveDictionary GetBlobDataToSave()
    {
        return new BlobSaveDictionary
        {
            {
                "mad",
                MillActionsPerDay.GetBlobDataToSave()
            },
            {
                "crd",
                CropActionsPerDay.GetBlobDataToSave()
            },
            {
                "cad",
                CraftActionsPerDay.GetBlobDataToSave()
            },
            {
                "xpd",
                XpGainedPerDay.GetBlobDataToSave()
            },
            {
                "cpd",
                CoinGainedPerDay.GetBlobDataToSave()
            },
            {
                "gpd",
                GemGainedPerDay.GetBlobDataToSave()
            },
            {
                "clpd",
                ClearingPartsGainedPerDay.GetBlobDataToSave()
            },
            {
                "bhpd",
                BoathousePartsGainedPerDay.GetBlobDataToSave()
            },
            {
                "sipd",
                SiloPartsGainedPerDay.GetBlobDataToSave()
            },
            {
                "isd",
                ItemsInStoragePerDay.GetBlobDataToSave()
            },
            {
                "wpcd",
                WeeklyChallengePointsPerDay.GetBlobDataToSave()
            },
            {
                "ses",
                SessionsPerWeek.GetBlobDataToSave()
            },
            {
                MillActionsRollingAverage.Name,
                MillActionsRollingAverage.GetBlobDataToSave()
            },
            {
                CropActionsRollingAverage.Name,
                CropActionsRollingAverage.GetBlobDataToSave()
            },
            {
                CraftActionsRollingAverage.Name,
                CraftActionsRollingAverage.GetBlobDataToSave()
            },
            {
                XpGainedRollingAverage.Name,
                XpGainedRollingAverage.GetBlobDataToSave()
            },
            {
                CoinGainedRollingAverage.Name,
                CoinGainedRollingAverage.GetBlobDataToSave()
            },
            {
                GemGainedRollingAverage.Name,
                GemGainedRollingAverage.GetBlobDataToSave()
            },
            {
                ClearingPartsGainedRollingAverage.Name,
                ClearingPartsGainedRollingAverage.GetBlobDataToSave()
            },
            {
                BoathousePartsGainedRollingAverage.Name,
                BoathousePartsGainedRollingAverage.GetBlobDataToSave()
            },
            {
                SiloPartsGainedRollingAverage.Name,
                SiloPartsGainedRollingAverage.GetBlobDataToSave()
            },
            {
                ExpansionPartsGainedRollingAverage.Name,
                ExpansionPartsGainedRollingAverage.GetBlobDataToSave()
            },
            {
                SanddollarsGainedRollingAverage.Name,
                SanddollarsGainedRollingAverage.GetBlobDataToSave()
            },
            {
                CrystalsGainedRollingAverage.Name,
                CrystalsGainedRollingAverage.GetBlobDataToSave()
            },
            {
                SunshineGainedRollingAverage.Name,
                SunshineGainedRollingAverage.GetBlobDataToSave()
            },
            {
                ItemsInStorageRollingAverage.Name,
                ItemsInStorageRollingAverage.GetBlobDataToSave()
            },
            {
                WeeklyChallengeRollingAverage.Name,
                WeeklyChallengeRollingAverage.GetBlobDataToSave()
            },
            {
                SessionsPerWeekRollingAverage.Name,
                SessionsPerWeekRollingAverage.GetBlobDataToSave()
            }
        };
    }

    /// <summary>
    /// Each section is looked up with the same key used when saving. A tracker whose section comes
    /// back null keeps its current values.
    /// </summary>
    public void RestoreFromBlobData(Dictionary<string, object> membersAndValues)
    {
        MillActionsPerDay.RestoreFromBlobData(membersAndValues.GetDictionary("mad"));
        CropActionsPerDay.RestoreFromBlobData(membersAndValues.GetDictionary("crd"));
        CraftActionsPerDay.RestoreFromBlobData(membersAndValues.GetDictionary("cad"));
        XpGainedPerDay.RestoreFromBlobData(membersAndValues.GetDictionary("xpd"));
        CoinGainedPerDay.RestoreFromBlobData(membersAndValues.GetDictionary("cpd"));
        GemGainedPerDay.RestoreFromBlobData(membersAndValues.GetDictionary("gpd"));
        ClearingPartsGainedPerDay.RestoreFromBlobData(membersAndValues.GetDictionary("clpd"));
        BoathousePartsGainedPerDay.RestoreFromBlobData(membersAndValues.GetDictionary("bhpd"));
        SiloPartsGainedPerDay.RestoreFromBlobData(membersAndValues.GetDictionary("sipd"));
        ItemsInStoragePerDay.RestoreFromBlobData(membersAndValues.GetDictionary("isd"));
        WeeklyChallengePointsPerDay.RestoreFromBlobData(membersAndValues.GetDictionary("wpcd"));
        SessionsPerWeek.RestoreFromBlobData(membersAndValues.GetDictionary("ses"));
        MillActionsRollingAverage.RestoreFromBlobData(membersAndValues.GetDictionary(MillActionsRollingAverage.Name));
        CropActionsRollingAverage.RestoreFromBlobData(membersAndValues.GetDictionary(CropActionsRollingAverage.Name));
        CraftActionsRollingAverage.RestoreFromBlobData(membersAndValues.GetDictionary(CraftActionsRollingAverage.Name));
        XpGainedRollingAverage.RestoreFromBlobData(membersAndValues.GetDictionary(XpGainedRollingAverage.Name));
        CoinGainedRollingAverage.RestoreFromBlobData(membersAndValues.GetDictionary(CoinGainedRollingAverage.Name));
        GemGainedRollingAverage.RestoreFromBlobData(membersAndValues.GetDictionary(GemGainedRollingAverage.Name));
        ClearingPartsGainedRollingAverage.RestoreFromBlobData(membersAndValues.GetDictionary(ClearingPartsGainedRollingAverage.Name));
        BoathousePartsGainedRollingAverage.RestoreFromBlobData(membersAndValues.GetDictionary(BoathousePartsGainedRollingAverage.Name));
        SiloPartsGainedRollingAverage.RestoreFromBlobData(membersAndValues.GetDictionary(SiloPartsGainedRollingAverage.Name));
        ExpansionPartsGainedRollingAverage.RestoreFromBlobData(membersAndValues.GetDictionary(ExpansionPartsGainedRollingAverage.Name));
        SanddollarsGainedRollingAverage.RestoreFromBlobData(membersAndValues.GetDictionary(SanddollarsGainedRollingAverage.Name));
        CrystalsGainedRollingAverage.RestoreFromBlobData(membersAndValues.GetDictionary(CrystalsGainedRollingAverage.Name));
        SunshineGainedRollingAverage.RestoreFromBlobData(membersAndValues.GetDictionary(SunshineGainedRollingAverage.Name));
        ItemsInStorageRollingAverage.RestoreFromBlobData(membersAndValues.GetDictionary(ItemsInStorageRollingAverage.Name));
        WeeklyChallengeRollingAverage.RestoreFromBlobData(membersAndValues.GetDictionary(WeeklyChallengeRollingAverage.Name));
        SessionsPerWeekRollingAverage.RestoreFromBlobData(membersAndValues.GetDictionary(SessionsPerWeekRollingAverage.Name));
    }

    /// <summary>
    /// An expression-callable wrapper. It expects the minimum and maximum thresholds as args[0] and
    /// args[1], and fails with fewer than two arguments.
    /// </summary>
    public static object engagementLevel(ProtoExpressionEvalContext evalContext, object[] args)
    {
        return GetEngagementLevel(args[0], args[1]);
    }

    /// <summary>
    /// Returns 1, 2 or 3 by comparing the rolling average of daily crafts, divided by the player
    /// level, with the thresholds. A missing level manager, a level of zero or less, a missing
    /// tracker or a zero average all give 1.
    /// </summary>
    public static int GetEngagementLevel(object minThreshold, object maxThreshold)
    {
        float level = ((!(SVLevelManager.Instance == null)) ? SVLevelManager.Instance.Level : 0f);
        if (level <= 0f)
        {
            return 1;
        }
        // Example: a craft average of 30 per day at level 10 gives 3 crafts per level.
        float craftsPerLevel = ((Instance == null) ? 0f : ((float)Instance.CraftActionsRollingAverage.PreviousAverage / level));
        if (craftsPerLevel <= 0f)
        {
            return 1;
        }
        // The thresholds are converted with the invariant culture, so a string such as "2.5"
        // parses the same in every locale.
        float min = Convert.ToSingle(minThreshold, NumberFormatInfo.InvariantInfo);
        float max = Convert.ToSingle(maxThreshold, NumberFormatInfo.InvariantInfo);
        // The comparisons are strict: a value equal to max gives 2, and one equal to min gives 1.
        // With min 2 and max 5, the value 3 gives 2.
        int result = 1;
        if (craftsPerLevel > max)
        {
            result = 3;
        }
        else if (craftsPerLevel > min)
        {
            result = 2;
        }
        return result;
    }

    /// <summary>
    /// Truncates the average to an int, so 7.9 becomes 7. Reading CurrentAverage can also apply a
    /// pending rollover. Unity's equality also treats a destroyed tracker as null, which yields 0.
    /// </summary>
    public static object averageMillActionsPerDay(ProtoExpressionEvalContext evalContext, object[] args)
    {
        if (!(Instance == null))
        {
            return (int)Instance.MillActionsPerDay.CurrentAverage;
        }
        return 0;
    }

    public static object averageXpGainedPerDay(ProtoExpressionEvalContext evalContext, object[] args)
    {
        if (!(Instance == null))
        {
            return (int)Instance.XpGainedPerDay.CurrentAverage;
        }
        return 0;
    }

    public static object averageItemsInStoragePerDay(ProtoExpressionEvalContext evalContext, object[] args)
    {
        if (!(Instance == null))
        {
            return (int)Instance.ItemsInStoragePerDay.CurrentAverage;
        }
        return 0;
    }
}
