/*
 * Finds a scene object by name, starts the waypoint path trigger under it whose GameObject name
 * matches param2, and completes when that trigger reports pathing complete.
 */
using UnityEngine;

//-------------------------------------------------------------------
// TriggerWayPointAction
//-------------------------------------------------------------------

[Preserve(AllMembers=true)]
public class TriggerWayPointAction : SVProtoActionController
{
	public string gameObjectName;
	public string wpTriggerName;
	/// <summary>
	/// Kept so PathingComplete can unsubscribe from the same trigger it was attached to.
	/// </summary>
	private WaypointPathControllerTrigger _wpc;
	
	public TriggerWayPointAction(SVProtoAction data) : base(data)
	{
		gameObjectName = data.param1;
		wpTriggerName = data.param2;
	}

	public override void Start ()
	{
		GameObject go = GameActionUtils.FindObjectByName(gameObjectName);
        if (go == null) {
            // Falls back to the "Construction_" prefix when the plain name is not found.
            go = GameActionUtils.FindObjectByName("Construction_" + gameObjectName);
        }

		if (go != null)
		{
			WaypointPathControllerTrigger[] wpcs = go.GetComponentsInChildren<WaypointPathControllerTrigger>();
			if( wpcs==null || wpcs.Length==0 ){
				GameProtoActions.LogError("TriggerWayPointAction could not find waypoint trigger " + wpTriggerName);
				return;
			}
			for(int i=0; i<wpcs.Length; i++){
				// Only the first child with a matching name is started.
				if(wpcs[i].gameObject.name==wpTriggerName){
					_wpc = wpcs[i];
					_wpc.BeginPathing();
					_wpc.OnPathingComplete += PathingComplete;
					break;
				}
			}
		}
		else
		{
			GameProtoActions.LogError("TriggerWayPointAction could not find target game object: " + gameObjectName);
			return;
		}
	}
	
	private void PathingComplete()
	{
		_wpc.OnPathingComplete -= PathingComplete;
		_isComplete = true;
	}
}
