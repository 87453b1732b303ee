/*
 * Reactivates the RTS camera controller's GameObject when the action starts, then has the guitar
 * pick manager re-check hide/show; the action completes immediately.
 */
using UnityEngine;

//-------------------------------------------------------------------
// EnableMainCameraAction
//-------------------------------------------------------------------

[Preserve(AllMembers=true)]
public class EnableMainCameraAction : SVProtoActionController
{
	public EnableMainCameraAction(SVProtoAction data) : base(data)
	{
	}

	public override void Start ()
	{
		SVRtsCameraController.Instance.gameObject.SetActive(true);
		SVGuitarPickManager.Instance.CheckHideShow();
		_isComplete = true;
	}
}
