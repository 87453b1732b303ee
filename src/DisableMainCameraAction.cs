/*
 * Deactivates the RTS camera controller's GameObject when the action starts, has the guitar pick
 * manager re-check its hide/show state, and completes in the same call.
 */
using UnityEngine;

//-------------------------------------------------------------------
// DisableMainCameraAction
//-------------------------------------------------------------------

[Preserve(AllMembers=true)]
public class DisableMainCameraAction : SVProtoActionController
{
	public DisableMainCameraAction(SVProtoAction data) : base(data)
	{
	}

	public override void Start ()
	{
		SVRtsCameraController.Instance.gameObject.SetActive(false);
		SVGuitarPickManager.Instance.CheckHideShow();
		_isComplete = true;
	}
}
