/*
 * Queues an experiment event with the experiment manager when started, taking the experiment name
 * from param1 and the event type from param2, and completes at once.
 */
using UnityEngine;
using System;

//-------------------------------------------------------------------
// QueueExperimentEventAction
//-------------------------------------------------------------------

[Preserve(AllMembers=true)]
public class QueueExperimentEventAction : SVProtoActionController
{
	public string experimentName;
	public EosEventType eventType;
	
	public QueueExperimentEventAction(SVProtoAction data) : base(data)
	{
		experimentName = data.param1;
		try
		{
			// Enum.Parse is case-sensitive and throws on unknown names; the error is logged and
			// eventType keeps its default value.
			eventType = (EosEventType) Enum.Parse(typeof(EosEventType), data.param2);
		}
		catch(Exception ex)
		{
			SVDebugLog.SplunkLogError("QueueExperimentEventAction experimentName=" + experimentName + " eventType=" + data.param2 + " NOT EosEventType? exception=" + ex);
		}
	}

	public override void Start()
	{
		EosManager.Instance.QueueExperimentEvent(experimentName, eventType);
		_isComplete = true;
	}
}
