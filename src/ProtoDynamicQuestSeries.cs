using System;

using ProtoBuf;

//// GENERATED PROTO CLASSES ////
[ProtoDerivedFromData((int) ProtoData.ProtoDataType.DYNAMIC_QUEST_SERIES, typeof(ProtoData))]
[ProtoContract]
[ProtoDynamicSeriesValidator]
public class ProtoDynamicQuestSeries : ProtoData
{
	/// <summary>
	/// Tags 2 to 12 are implicit. LONGEST_WIN_STREAK_FLAG_NAME is pinned to 13, which happens to
	/// equal the implicit next value anyway. Members after it count up from 13, so adding a member
	/// must happen just before LAST.
	/// </summary>
	private enum Fields
	{
	  QUEST_DEFINITIONS = 2,
	  ACTIVE_SECONDS,
	  QUEST_LOG_PRIORITY,
	  QUEST_HISTORY_FILTER_SETTING_ID,
	  QUEST_TASK_HISTORY_FILTER_SETTING_ID,
	  RECENT_CONTENT_LEVEL_RANGE_SETTING_ID,
	  REQUIREMENT_EXPRESSION,
	  MAX_NUM_QUESTS_EXPRESSION,
	  GUARANTEE_AT_LEAST_ONE_TASK_FROM_THESE_CATEGORIES,
	  SPECIFIC_TASK_SOURCES,
	  LONGEST_WIN_STREAK_FLAG_NAME = 13,
	  WIN_STREAK_FLAG_NAME,
	  LOSE_STREAK_FLAG_NAME,
	  DYNAMIC_TUNING_PREFIX,
	  NOTIF_LOC_KEY,
	  MAX_TIME_SECONDS_EXPRESSION,
	  TARGET_NUMBER_OF_SESSIONS_EXPRESSION,
	  USE_ALL_TASKS,
	  DEFAULT_TASK_WEIGHT,
	  EXCLUDE_CATEGORIES,
	  ALMOST_DONE_NOTIF_LOC_KEY,
	  ALMOST_DONE_NOTIF_SECONDS,
	  DQ_TASK_QUANTITY_CONFIG,
	  LAST
	}

	/// <summary>
	/// These three arrays carry no ProtoMember attribute, so they are never serialized. They start
	/// out null and must be filled at runtime.
	/// </summary>
	public ProtoDynamicQuest[] matchAllFilteredQuestDefinitions;
	public ProtoDynamicQuest[] filteredQuestDefinitions;
	public ProtoDynamicQuest[] genericQuestDefinitions;

	/// <summary>
	/// Empty arrays rather than null for every array property, so iteration is safe when the data
	/// omits a field.
	/// </summary>
	public ProtoDynamicQuestSeries()
	{
		questDefinitions = new ProtoDynamicQuest[0];
		guaranteeAtLeastOneTaskFromTheseCategories = new string[0];
		specificTaskSources = new ProtoDynamicQuestTaskSource[0];
		excludeCategories = new string[0];
	}

	/**
	 * Includes information about quests in this series. Convert to `DynamicQuestDefinition` to use.
	 */
	[ProtoMember((int) Fields.QUEST_DEFINITIONS, IsRequired = false)]
	public ProtoDynamicQuest[] questDefinitions { get; set; }

	/**
	 * Seconds quests in this series will be active for. Use 0 or negative values for no time limit.
	 */
	[ProtoMember((int) Fields.ACTIVE_SECONDS, IsRequired = false)]
	public int activeSeconds { get; set; }

	/**
	 * Higher value == sorted first in the `QuestBook`. Dev values spaced at least by 4 to allow for
	 * future additions. The highest value should correspond to the most persistent/important Quest type,
	 * and lower values to ones that correspond to progression order. There is little difference
	 * between quests that have the same value (except a hard limit of 16 quest - but that will likely
	 * not be hit). Anything worth being `complete` gets a value of 0.
	 * 
	 * Example for one set of DQs (has "wakeup days" and no cap on number of quests):
	 * 
	 * - ALWAYS: no need for progression on these, stays until appropriate and will reappear
	 * - EARLY: more immediately important - recolt coins/gems, and really easy
	 * - EASY/MEDIUM: not significantly different from LATE
	 * - LATE: more late game things, but more focused around K1
	 */
	[ProtoMember((int) Fields.QUEST_LOG_PRIORITY, IsRequired = false)]
	public int questLogPriority { get; set; }

	/**
	 * Id pointing to a `ProtoSetting` (locally defined behavior settings). Setting should be a
	 * `SettingsType.PARAM_FILTER` type setting and is used to control filtering based on quest history.
	 */
	[ProtoMember((int) Fields.QUEST_HISTORY_FILTER_SETTING_ID, IsRequired = false)]
	[ProtoIdReferenceValidator(typeof(ProtoSetting))]
	public string questHistoryFilterSettingId { get; set; }

	/**
	 * Id pointing to a `ProtoSetting` (locally defined behavior settings). Setting should be a
	 * `SettingsType.PARAM_FILTER` type setting and is used to control filtering based on quest *task*
	 * history.
	 */
	[ProtoMember((int) Fields.QUEST_TASK_HISTORY_FILTER_SETTING_ID, IsRequired = false)]
	[ProtoIdReferenceValidator(typeof(ProtoSetting))]
	public string questTaskHistoryFilterSettingId { get; set; }

	/**
	 * Id pointing to a `ProtoSetting` (locally defined behavior settings). Setting should be a
	 * `SettingsType.GAMEPLAY_SETUP_VALUE_RANGE` type setting and is used to control filtering based on
	 * active progression content (i.e. control filtering of `expansion_level` param).
	 */
	[ProtoMember((int) Fields.RECENT_CONTENT_LEVEL_RANGE_SETTING_ID, IsRequired = false)]
	[ProtoIdReferenceValidator(typeof(ProtoSetting))]
	public string recentContentLevelRangeSettingId { get; set; }

	/**
	 * Expression that gates whether this DQ Series can be refreshed this session. DQ prefix in front of
	 * a variable is going to be the active dql, so use the empty prefix. I.e. `progression.dqlevel`.
	 */
	[ProtoMember((int) Fields.REQUIREMENT_EXPRESSION, IsRequired = false)]
	public ProtoExpression requirementExpression { get; set; }

	/**
	 * Number of quests to show to the player. Leave this field unset (or set to 0 in the CSV) to not place
	 * a cap on the number of quests to show. DQ prefix in front of a variable is going to be the
	 * active dql, so use the empty prefix. I.e. `progression.dqlevel`.
	 */
	[ProtoMember((int) Fields.MAX_NUM_QUESTS_EXPRESSION, IsRequired = false)]
	public ProtoExpression maxNumQuestsExpression { get; set; }

	/**
	 * Used to specify the category of tasks that *must* be represented in the quests given. For example,
	 * if guaranteeAtLeastOneTaskFromTheseCategories=["STATIC_ADTOME_ACTIONS"] then at least one quest
	 * given to a player will pull a random task linked to a STATIC_ADTOME_ACTIONS proto id. NOTE:
	 * These are proto ids of type STATIC_ADTOME_SETTINGS, not STATIC_ADTOME_ACTIONS type.
	 */
	[ProtoMember((int) Fields.GUARANTEE_AT_LEAST_ONE_TASK_FROM_THESE_CATEGORIES, IsRequired = false)]
	[SkipSpreadsheetColumnMapping]
	public string[] guaranteeAtLeastOneTaskFromTheseCategories { get; set; }

	/**
	 * Specific tasks to potentially show to the player. If field specifies tasks via `taskId` field,
	 * those tasks will be considered for selection as a quest. Additionally, any quest also has it's
	 * tasks queried in the following ways to determine population from the task sources:
	 * - By quest type
	 * - By quest param
	 */
	[ProtoMember((int) Fields.SPECIFIC_TASK_SOURCES, IsRequired = false)]
	public ProtoDynamicQuestTaskSource[] specificTaskSources { get; set; }

	/**
	 * Name of the global flag that stores longest streak in the index of this quest. Is the *index* - a
	 * "win streak" - of how many times in a row this quest series was refreshed and the task specified
	 * by the quest's filter was triggered at least once. If null or empty then this series of quests
	 * isn't considered to be streak based.
	 */
	[ProtoMember((int) Fields.LONGEST_WIN_STREAK_FLAG_NAME, IsRequired = false)]
	public string longestWinStreakFlagName { get; set; }

	/**
	 * Name of the global flag that stores current streak in the index of this quest - a "win streak" - of
	 * how many times in a row this quest series was refreshed and the task specified by the quest's
	 * filter was triggered at least once. If null or empty then this series of quests isn't considered
	 * to be win-streak based.
	 */
	[ProtoMember((int) Fields.WIN_STREAK_FLAG_NAME, IsRequired = false)]
	public string winStreakFlagName { get; set; }

	/**
	 * Name of the global flag to store the lose streak tracker for this DQ series. If null or empty then
	 * this series of quests isn't considered to be lose-streak based.
	 */
	[ProtoMember((int) Fields.LOSE_STREAK_FLAG_NAME, IsRequired = false)]
	public string loseStreakFlagName { get; set; }

	/// <summary>
	/// Has no validator or doc comment; how the prefix is used is not visible here.
	/// </summary>
	[ProtoMember((int) Fields.DYNAMIC_TUNING_PREFIX, IsRequired = false)]
	public string dynamicTuningPrefix { get; set; }

	[ProtoMember((int) Fields.NOTIF_LOC_KEY, IsRequired = false)]
	[StringReferenceValidator("App")]
	public string notifLocKey { get; set; }

	/**
	 * DQ variable representing the max time this DQ series can be active, in seconds. Can be used for
	 * dynamically determining `active_seconds`. Leave this field unset (or set to 0 in the CSV) for
	 * no dynamic time length computation. DQ prefix in front of a variable is going to be the active
	 * dql, so use the empty prefix. I.e. `progression.dqlevel`.
	 */
	[ProtoMember((int) Fields.MAX_TIME_SECONDS_EXPRESSION, IsRequired = false)]
	public ProtoExpression maxTimeSecondsExpression { get; set; }

	/**
	 * DQ variable representing target sessions for this DQ series to finish in, which in combination with
	 * `max_time_seconds_expression` determines `active_seconds` dynamically. Leave this field unset
	 * (or set to 0 in the CSV) for no dynamic time length computation. DQ prefix in front of a
	 * variable is going to be the active dql, so use the empty prefix. I.e. `progression.dqlevel`.
	 */
	[ProtoMember((int) Fields.TARGET_NUMBER_OF_SESSIONS_EXPRESSION, IsRequired = false)]
	public ProtoExpression targetNumSessionsExpression { get; set; }

	/**
	 * `True` to display all quests with the same significant parameter value templates (e.g. multiple
	 * quests of the exact same quest type and quest param, but may differ in some insignificant
	 * dimensions) sharing the same set of valid DQ tasks, for each given DQ series template. It should
	 * be noted that this results in all unique valid DQ tasks being displayed by the quest.
	 */
	[ProtoMember((int) Fields.USE_ALL_TASKS, IsRequired = false)]
	public bool useAllTasks { get; set; }

	/**
	 * Default weight to assign to any tasks defined in the top level DQ series task sources section
	 * that are missing a weight value. By default this is set to 0 to avoid a single or disproportionate
	 * number of quests from having a total weight so high it spikes the chance that a quest from that
	 * sources should be selected over all others.
	 * 
	 * Also worth noting that zero-weight quests will always be rendered last, but this is useful to
	 * avoid the situation above.
	 */
	[ProtoMember((int) Fields.DEFAULT_TASK_WEIGHT, IsRequired = false)]
	public int defaultTaskWeight { get; set; }

	/**
	 * Used to filter/disqualify any Task Source protos' defined ids match.
	 */
	[ProtoMember((int) Fields.EXCLUDE_CATEGORIES, IsRequired = false)]
	[SkipSpreadsheetColumnMapping]
	public string[] excludeCategories { get; set; }

	[ProtoMember((int) Fields.ALMOST_DONE_NOTIF_LOC_KEY, IsRequired = false)]
	[StringReferenceValidator("App")]
	public string almostDoneNotifLocKey { get; set; }

	/// <summary>
	/// This is a plain int with no range validation. Its default value of 0 comes from the data
	/// when the field is left unset.
	/// </summary>
	[ProtoMember((int) Fields.ALMOST_DONE_NOTIF_SECONDS, IsRequired = false)]
	public int almostDoneNotifSeconds { get; set; }

	/**
	 * Specifications to define how the DQ Input Derived Params are determined by various player data
	 * sets.
	 */
	[ProtoMember((int) Fields.DQ_TASK_QUANTITY_CONFIG, IsRequired = false)]
	public ProtoDQQuantityConfig dqTaskQuantityConfig { get; set; }
}
