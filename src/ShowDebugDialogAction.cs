/*
 * Shows a generic dialog with the message from param1, and the action stays incomplete until
 * either of the dialog's callbacks fires.
 */
using UnityEngine;

//-------------------------------------------------------------------
// ShowDebugDialogAction
//-------------------------------------------------------------------

[Preserve(AllMembers=true)]
public class ShowDebugDialogAction : SVProtoActionController
{
	public string debugMessage;

	public ShowDebugDialogAction(SVProtoAction data) : base(data)
	{
		debugMessage = data.param1;
	}

	public override void Start()
	{
		SVGenericDialog.Open(string.Empty, debugMessage, "Yes!", onButtonClick, onButtonClick);
	}

	void onButtonClick()
	{
		_isComplete = true;
	}
}
