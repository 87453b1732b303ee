using UnityEngine;

//-------------------------------------------------------------------
// ShowWorldArrowAction
//-------------------------------------------------------------------

/// <summary>
/// Points the tutorial arrow down at an object of the farm found by name. As an action: param1 the
/// object's name, param2 and param3 a world offset (x and z) from the object, param4 and param5 the
/// arrow's offset on screen, param6 its style; it completes once the arrow is shown.
/// </summary>
[Preserve(AllMembers=true)]
public class ShowWorldArrowAction : SVProtoActionController
{
	public ShowWorldArrowAction(SVProtoAction data) : base(data)
	{
	}

	public override void Start()
	{
		base.Start();
		showArrow(Data.param1, GetFloat(Data.param2), GetFloat(Data.param3), GetFloat(Data.param4), GetFloat(Data.param5), Data.param6);
		_isComplete = true;
	}

	public static void showArrow(string targetName, float worldOffsetX, float worldOffsetZ, float uiOffsetX, float uiOffsetY, string style)
	{
		GameObject target = GameObject.Find(targetName);
		if (target == null)
		{
			return;
		}
		Vector3 position = target.transform.position + new Vector3(worldOffsetX, 0f, worldOffsetZ);
		BouncyArrow.AttachArrowToWorld(target, position, BouncyArrow.ArrowDirection.Down, uiOffsetX, uiOffsetY, ShowUIArrowAction.ParseStyle(style));
	}
}
