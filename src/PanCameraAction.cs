/*
 * Pans the RTS camera to a ground point from proto params, optionally offset from a named land
 * expansion or scene object, and completes when the pan callback fires. param1-3 give x, y and
 * zoom, param4 the target name and param5 a mode flag read in Start.
 */
using UnityEngine;

//-------------------------------------------------------------------
// PanCameraAction
//-------------------------------------------------------------------

[Preserve(AllMembers=true)]
public class PanCameraAction : SVProtoActionController
{
	public float x;
	public float y;
	public float zoom;
	
	public string gameObjectName;
	public string additionalInfo;
	
	public ProtoExpression expression;
	
	public PanCameraAction(SVProtoAction data) : base(data)
	{
		expression = data.expression;
		x = GetFloat(data.param1);
		y = GetFloat(data.param2);
		zoom = GetFloat(data.param3);
		gameObjectName = data.param4;
		
		additionalInfo = data.param5;
	}

	public override void Start ()
	{
		// When the condition evaluates false, the pan is skipped and the action completes at once.
		if (!expression.EvaluateOrDefault(true)) {
			_isComplete = true;
			return;
		}
		// x and y are an offset on the ground plane: with the target at (10,0,5), x=2 and y=-3
		// give (12,0,2).
		Vector3 v = new Vector3(x, 0, y);
		//FTUE uses the spawned object as the pan target
		if (additionalInfo == "spawn") {
			gameObjectName = FTUEManager.objectThatSpawned;
		}
		if (gameObjectName != null && gameObjectName.Length > 0)
		{
			ProtoLandExpansion pe = LandExpansionManager.Instance.GetLandExpansion(gameObjectName);
			if (pe != null) {
				v += pe.position;
			} else {
				GameObject go = GameActionUtils.FindObjectByName(gameObjectName);
				if(go==null){
					go = GameActionUtils.FindObjectByName(gameObjectName+"(Clone)");
				}
				if(go==null){
					go = GameActionUtils.FindObjectByName("Construction_" + gameObjectName);
				}
				// An object found at the world origin counts as not found; the action logs an
				// error and returns.
				if (go != null && go.transform.position != Vector3.zero)
				{
					v += go.transform.position;
				}
				else
				{
					GameProtoActions.LogError("PanCameraAction could not find target game object: " + gameObjectName);
					return;
				}
			}
		}
		
		//-1 zoom value sets no zoom, 0 zoom value sets actual 0 for zoom
		float distance = zoom == -1f ? 0f : SVRtsCameraController.GetNonNormalizedDistance(zoom);
		
		bool instantMoveToTarget = additionalInfo == "instant";
		// "instant" also disables bounds, while "nobounds" disables only the bounds.
		bool disableBounds = instantMoveToTarget || additionalInfo == "nobounds";
		
		GameActionUtils.PanCameraUninterrupted(v, distance, () => {
			_isComplete = true;
		}, disableBounds, instantMoveToTarget);
	}
}
