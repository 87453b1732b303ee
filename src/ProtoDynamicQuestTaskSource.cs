using System.Collections;
using System.Collections.Generic;

using ProtoBuf;

//// GENERATED PROTO CLASSES ////
[ProtoContract]
public class ProtoDynamicQuestTaskSource : IEqualityComparer<ProtoDynamicQuestTaskSource>
{
	/// <summary>
	/// Tags start at 1 and are implicit, so new fields must be appended to keep existing data
	/// readable.
	/// </summary>
	private enum Fields
	{
	  TASK_ID = 1,
	  WEIGHT,
	  LAST
	}

	/**
	 * Id representing a task proto. This can point to any task id, static, goal post, etc.
	 * All tasks that are type `TaskType.DONATION` is priority for show over those that are
	 * strictly not.
	 */
	[ProtoMember((int) Fields.TASK_ID, IsRequired = false)]
	public string taskId { get; set; }

	/**
	 * Higher weight gives the task a larger priority to be considered as a reward for a quest, in case there
	 * are multiple options. The amount of priority is proportional to the total weight of all tasks
	 * that the quest may potentially draw from. Minimum = 1.
	 */
	[ProtoMember((int) Fields.WEIGHT, IsRequired = false)]
	public int weight { get; set; }

	/**
	 * Uses strictly (static) task id comparison.
	 */
	public bool Equals(ProtoDynamicQuestTaskSource x, ProtoDynamicQuestTaskSource y)
	{
		// Only taskId is compared; two sources with different weights count as equal. Throws if x
		// or y is null.
		return x.taskId == y.taskId;
	}

	/**
	 * Uses (static) task id-based hash.
	 */
	public int GetHashCode(ProtoDynamicQuestTaskSource source)
	{
		// Throws if taskId is null, so every source used with this comparer needs a task id set.
		// This hash stays consistent with Equals because both use only taskId.
		return source.taskId.GetHashCode();
	}
}
