using System;

using ProtoBuf;

//// GENERATED PROTO CLASSES ////
[ProtoContract]
public class ProtoDynamicQuest
{
	/// <summary>
	/// Tags start at 1 here and are implicit. Append new fields just before LAST to keep existing
	/// data readable.
	/// </summary>
	private enum Fields
	{
	  QUEST_ID = 1,
	  GIVER_NAME,
	  FILTER_EXPRESSION,
	  REWARD_LOOT_TABLE_ID,
	  MUST_MATCH_ALL,
	  TYPE_FILTER,
	  PARAM_FILTER,
	  CATEGORY_FILTER,
	  ID_FILTER,
	  REWARD_ICON_OVERRIDE,
	  REWARD_TEXT_OVERRIDE,
	  PROGRESS_DIALOG,
	  COMPLETE_DIALOG,
	  GIVER_PROGRESS_ANIMATION,
	  GIVER_COMPLETION_ANIMATION,
	  REWARD_IS_LOOT_TABLE,
	  LAST
	}

	/**
	 * String id for this quest - if it's the same as another in the same series update the
	 * existing quest to use this definition. If unset, this DQ Quest will not effect the game.
	 */
	[ProtoMember((int) Fields.QUEST_ID, IsRequired = false)]
	public string questId { get; set; }

	/**
	 * Id of a `ProtoHero` representing the giver for this type of quest.
	 */
	[ProtoMember((int) Fields.GIVER_NAME, IsRequired = false)]
	[ProtoIdReferenceValidator(typeof(ProtoHero))]
	public string giverName { get; set; }

	/**
	 * Expression to suggest filtering for the given dynamic quest - this is meant as *additional*
	 * filtering on top of the task's own expression requirement and not as a replacement. Usable expressions
	 * only define expressions on input derived params and not player properties, since this is used
	 * for the ongoing getter. For example, train the player to use outposts by train, then pull outpost
	 * tasks via dynamic quest for expansion. Additional filters for categories, tuning, time, and param
	 * history are also supported to enhance control.
	 */
	[ProtoMember((int) Fields.FILTER_EXPRESSION, IsRequired = false)]
	public ProtoExpression filterExpression { get; set; }

	/**
	 * Specific rewards the player should get for completing this quest. Can later add support for
	 * overriding this with specific rewards if needed.
	 */
	[ProtoMember((int) Fields.REWARD_LOOT_TABLE_ID, IsRequired = false)]
	[ProtoIdReferenceValidator(typeof(ProtoLootTable))]
	public string rewardLootTableId { get; set; }

	/**
	 * Determines whether filters have to match all, or at least one target value.
	 */
	[ProtoMember((int) Fields.MUST_MATCH_ALL, IsRequired = false)]
	public bool mustMatchAll { get; set; }

	/**
	 * For each target value/parameter to filter on for a task, determines how often the task
	 * relative the other target values should be used.
	 * 
	 * A value of X here means for N times, there should be an X/N chance for the quest using this to
	 * pull from a quest with this type. A value of 0 here means that the quest should not be pulled from.
	 */
	[ProtoMember((int) Fields.TYPE_FILTER, IsRequired = false)]
	[SkipSpreadsheetColumnMapping]
	public ProtoDynamicQuestFilter typeFilter { get; set; }

	/**
	 * For each target value/parameter to filter on for a task, determines how often the task
	 * relative the other target values should be used.
	 * 
	 * A value of X here means for N times, there should be an X/N chance for the quest using this to
	 * pull from a quest with this type. A value of 0 here means that the quest should not be pulled from.
	 */
	[ProtoMember((int) Fields.PARAM_FILTER, IsRequired = false)]
	[SkipSpreadsheetColumnMapping]
	public ProtoDynamicQuestFilter paramFilter { get; set; }

	/**
	 * For each target value/parameter to filter on for a task, determines how often the task
	 * relative the other target values should be used.
	 * 
	 * A value of X here means for N times, there should be an X/N chance for the quest using this to
	 * pull from a quest with this type. A value of 0 here means that the quest should not be pulled from.
	 */
	[ProtoMember((int) Fields.CATEGORY_FILTER, IsRequired = false)]
	[SkipSpreadsheetColumnMapping]
	public ProtoDynamicQuestFilter categoryFilter { get; set; }

	/**
	 * For each target value/parameter to filter on for a task, determines how often the task
	 * relative the other target values should be used.
	 * 
	 * A value of X here means for N times, there should be an X/N chance for the quest using this to
	 * pull from a quest with this type. A value of 0 here means that the quest should not be pulled from.
	 */
	[ProtoMember((int) Fields.ID_FILTER, IsRequired = false)]
	[SkipSpreadsheetColumnMapping]
	public ProtoDynamicQuestFilter idFilter { get; set; }

	/**
	 * Reward icon to show when showing reward of this quest in the quest book. Used when there is no
	 * task that the quest can show, which goes first in the quest book. May be a null string if the
	 * quest can always give a task. Used for doing special cases like a DQ giving a specific Expedition
	 * task every once in awhile.
	 */
	[ProtoMember((int) Fields.REWARD_ICON_OVERRIDE, IsRequired = false)]
	public string rewardIconOverride { get; set; }

	/**
	 * Reward text to show when showing reward of this quest in the quest book. Used when there is no
	 * task that the quest can show, which goes first in the quest book. Used for doing special cases
	 * like a DQ giving a specific Expedition task every once in awhile.
	 */
	[ProtoMember((int) Fields.REWARD_TEXT_OVERRIDE, IsRequired = false)]
	[StringReferenceValidator("Dialogs")]
	public string rewardTextOverride { get; set; }

	/**
	 * The key of the dialog to use to display dynamic user progress when the player interacts with this
	 * task, overriding the server-provided and proto-level defaults.
	 * 
	 * This is only used when the dynamic quest is generic or the UI has the task linked, as in those
	 * cases the dialog can be determined.
	 */
	[ProtoMember((int) Fields.PROGRESS_DIALOG, IsRequired = false)]
	public string progressDialog { get; set; }

	/**
	 * The key of the dialog to display when the player has fully finished this order.
	 * This is only used when the dynamic quest is generic or the UI has the task linked, as in those
	 * cases the dialog can be determined.
	 */
	[ProtoMember((int) Fields.COMPLETE_DIALOG, IsRequired = false)]
	public string completeDialog { get; set; }

	/**
	 * The key of the giver animation to use when the player interacts with this task.
	 */
	[ProtoMember((int) Fields.GIVER_PROGRESS_ANIMATION, IsRequired = false)]
	public string giverProgressAnimation { get; set; }

	/**
	 * The key of the giver animation to use when the player tries to complete this task.
	 */
	[ProtoMember((int) Fields.GIVER_COMPLETION_ANIMATION, IsRequired = false)]
	public string giverCompletionAnimation { get; set; }

	/**
	 * Specifies whether the rewards of this quest show a sumarized generic loot table icon and award text
	 * in the quest book, or the cached rewards. We should generally only set this to true in the case
	 * of a loot table with many item types, where filtering profiles based on those result in they
	 * essentially never being the same. However, we want to surface rewards *somewhere* such that the
	 * DQ isn't a complete black box.
	 */
	[ProtoMember((int) Fields.REWARD_IS_LOOT_TABLE, IsRequired = false)]
	public bool rewardIsLootTable { get; set; }
}
