using System;
using UnityEngine;

//-------------------------------------------------------------------
// WaitForGenericEventAction
//-------------------------------------------------------------------

/// <summary>
/// An action that completes when the game raises the generic event named in param1 (for example
/// an FTUE step the view reports through RaiseGenericEvent).
/// </summary>
[Preserve(AllMembers=true)]
public class WaitForGenericEventAction : SVProtoActionController
{
	private static event Action<string> GenericEventRaised;

	public string eventName;

	public WaitForGenericEventAction(SVProtoAction data) : base(data)
	{
		eventName = data.param1;
	}

	public static void RaiseGenericEvent(string name)
	{
		if (GenericEventRaised != null)
		{
			GenericEventRaised(name);
		}
	}

	public override void Start()
	{
		base.Start();
		GenericEventRaised += OnGenericEvent;
	}

	public override void ForceComplete()
	{
		GenericEventRaised -= OnGenericEvent;
		base.ForceComplete();
	}

	private void OnGenericEvent(string name)
	{
		if (name == eventName)
		{
			_isComplete = true;
			GenericEventRaised -= OnGenericEvent;
		}
	}
}
