/*
 * Raises a gameboard state change for the group in param1 and the state in param2, then completes
 * immediately.
 */
using UnityEngine;

//-------------------------------------------------------------------
// SetFTUEGameboardStateAction
//-------------------------------------------------------------------

[Preserve(AllMembers=true)]
public class SetFTUEGameboardStateAction : SVProtoActionController
{
	public string groupName;
	public string stateName;
	
	public SetFTUEGameboardStateAction(SVProtoAction data) : base(data)
	{
        groupName = data.param1;
		stateName = data.param2;
	}

	public override void Start ()
	{
		// If either name is empty, nothing is raised, but the action still completes.
		if (string.IsNullOrEmpty(groupName) || string.IsNullOrEmpty(stateName)) {
		} else {
			FTUEGameboardStateManager.Instance.RaiseFTUEGameboardStateChange(groupName, stateName);
		}
		_isComplete = true;
	}
}
