using System.Collections.Generic;
using System.Linq;

using ProtoBuf;

//// GENERATED PROTO CLASSES ////
[ProtoContract]
public class ProtoDynamicQuestFilter
{
	/// <summary>
	/// Within each filter, filterParams and paramFrequencies are read in parallel: the entry at
	/// index i of one matches the entry at index i of the other. For example, params [a, b] with
	/// frequencies [3, 1] use a three times as often as b.
	/// </summary>
	private enum Fields
	{
	  FILTER_TYPE = 1,
	  FILTER_PARAMS,
	  PARAM_FREQUENCIES,
	  LAST
	}

	/**
	 * Specifies the type of quest filter to use.
	 */
	[ProtoMember((int) Fields.FILTER_TYPE, IsRequired = false)]
	public QuestFictionFilterType filterType { get; set; }

	/**
	 * List of parameters to search on.
	 */
	[ProtoMember((int) Fields.FILTER_PARAMS, IsRequired = false)]
	public string[] filterParams { get; set; }

	/**
	 * How often, compared to other target values/parameters the task using this should be used,
	 * or, equivalently, the relative numerator representing how often we use this task within N times
	 * relative other values.
	 * 
	 * 0 to disable the task from being used.
	 */
	[ProtoMember((int) Fields.PARAM_FREQUENCIES, IsRequired = false)]
	public int[] paramFrequencies { get; set; }
}
