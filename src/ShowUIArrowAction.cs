using System;
using UnityEngine;

//-------------------------------------------------------------------
// ShowUIArrowAction
//-------------------------------------------------------------------

/// <summary>
/// Points the tutorial arrow at a UI object found by name. As an action: param1 the object's name,
/// param2 the arrow's direction, param3 and param4 its offset, param5 its style; it completes once
/// the arrow is shown.
/// </summary>
[Preserve(AllMembers=true)]
public class ShowUIArrowAction : SVProtoActionController
{
	public ShowUIArrowAction(SVProtoAction data) : base(data)
	{
	}

	public override void Start()
	{
		base.Start();
		BouncyArrow.ArrowDirection direction = BouncyArrow.ArrowDirection.Down;
		if (!string.IsNullOrEmpty(Data.param2))
		{
			direction = (BouncyArrow.ArrowDirection)Enum.Parse(typeof(BouncyArrow.ArrowDirection), Data.param2, true);
		}
		ShowUIArrow(Data.param1, direction, GetFloat(Data.param3), GetFloat(Data.param4), Data.param5, BouncyArrow.ArrowFlipping.None);
		_isComplete = true;
	}

	/// <summary>Style is a BouncyArrow.ArrowStyle name in any case ("tap", "tapxl"); empty means Tap.</summary>
	public static void ShowUIArrow(string targetName, BouncyArrow.ArrowDirection direction, float offsetX, float offsetY, string style, BouncyArrow.ArrowFlipping flipping)
	{
		GameObject target = GameObject.Find(targetName);
		if (target == null)
		{
			return;
		}
		BouncyArrow.AttachArrow(target, direction, offsetX, offsetY, ParseStyle(style), 0f, flipping);
	}

	public static BouncyArrow.ArrowStyle ParseStyle(string style)
	{
		if (string.IsNullOrEmpty(style))
		{
			return BouncyArrow.ArrowStyle.Tap;
		}
		return (BouncyArrow.ArrowStyle)Enum.Parse(typeof(BouncyArrow.ArrowStyle), style, true);
	}
}
