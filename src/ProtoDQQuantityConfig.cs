using System.Linq;

using ProtoBuf;

/// <summary>
/// This class is nested under ProtoDynamicQuestSeries and is not a ProtoData type itself. Its tags
/// start at 1.
/// </summary>
[ProtoContract]
public class ProtoDQQuantityConfig
{
	private enum Fields
	{
	  CROP_TASK_CAP_EXPRESSION = 1,
	  BASE_RUIN_ADD_CHANCE,
	  LOW_RUIN_ADD_CHANCE,
	  HIGH_RUIN_ADD_CHANCE,
	  LOW_RUIN_ADD_SECONDS,
	  HIGH_RUIN_ADD_SECONDS,
	  LAST
	}

	/**
	 * Percentage additional to add to whatever the player can currently produce for a full (100%) Crop
	 * task. I.e. with a value of 1.5, tasks for a crop are set equal to:
	 * min(forager_share + helper_bonus + contracts_bonus,
	 *     production_cap * config.crop_task_cap_expression)
	 */
	[ProtoMember((int) Fields.CROP_TASK_CAP_EXPRESSION, IsRequired=false)]
	public ProtoExpression cropTaskCapExpression { get; set; }

	/**
	 * Base chance of a ruin being added. In basic mode set better < 100% to avoid that time ruins are
	 * forced to exist. Set it higher to produce more ruins as the default. In advanced mode increase
	 * the value if the story requires orders that wait for ruins earlier in progression than their
	 * representation within the ship stats.
	 */
	[ProtoMember((int) Fields.BASE_RUIN_ADD_CHANCE, IsRequired = false)]
	public float baseRuinAddChance { get; set; }

	/**
	 * Sets the chance of adding a small ruin from a long delivery task (defined as setting the
	 * time gap of a delivery as large). Factored in for all that qualify.
	 */
	[ProtoMember((int) Fields.LOW_RUIN_ADD_CHANCE, IsRequired = false)]
	public float lowRuinAddChance { get; set; }
	
	/**
	 * Sets the chance of adding a large ruin from short delivery task (defined as setting the
	 * time gap of a delivery is small). Factored in for all that qualify.
	 */
	[ProtoMember((int) Fields.HIGH_RUIN_ADD_CHANCE, IsRequired = false)]
	public float highRuinAddChance { get; set; }

	/**
	 * If a small ruin is added from a long delivery (defined as setting the
	 * time gap of a delivery as large), add this time as an additional time to have an extra time
	 * cushion to do everything.
	 */
	[ProtoMember((int) Fields.LOW_RUIN_ADD_SECONDS, IsRequired = false)]
	public float lowRuinAddSeconds { get; set; }

	/**
	 * If a large ruin is added from short delivery task (defined as setting the
	 * time gap of a delivery is small), add this time as an additional time cushion to set the
	 * task to give the player time to do it. Since no production is made for ruin tasks, this
	 * gets factored in as a minimum time in which all items must be completed by. It is worth noting
	 * that production and delivery speed caps are never broken, so if we give the player "too much"
	 * time here, they will still have to wait on a production multi task may have to arbitrarily hit
	 * the 100% cap. This is worth keeping in mind as a possible negative (i.e. where it may be
	 * considered "unsatisfying" in the current game design). Currently the ruin quantity is considered
	 * to already be beyond the caps for item production, so the time added here is applied to the
	 * producitonTime.
	 */
	[ProtoMember((int) Fields.HIGH_RUIN_ADD_SECONDS, IsRequired = false)]
	public float highRuinAddSeconds { get; set; }
}
