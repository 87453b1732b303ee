using UnityEngine;

//-------------------------------------------------------------------
// PlayAnimationAction
//-------------------------------------------------------------------

/// <summary>
/// An action that plays the animation named in param2 on the object named in param1 and completes
/// when it has finished, raising AnimationComplete with the animation's name. A missing object,
/// animation or clip completes at once.
/// </summary>
[Preserve(AllMembers=true)]
public class PlayAnimationAction : SVProtoActionController
{
	public delegate void AnimationActionCompleteHandler(string animId);

	public static event AnimationActionCompleteHandler AnimationComplete;

	public string objectName;

	public string animId;

	private Animation _animation;

	public PlayAnimationAction(SVProtoAction data) : base(data)
	{
		objectName = data.param1;
		animId = data.param2;
	}

	public override void Start()
	{
		base.Start();
		GameObject go = GameActionUtils.FindObjectByName(objectName);
		_animation = go != null ? go.GetComponentInChildren<Animation>() : null;
		if (_animation == null || !(string.IsNullOrEmpty(animId) ? _animation.Play() : _animation.Play(animId)))
		{
			Finish();
		}
	}

	public override void Update()
	{
		base.Update();
		if (!_isComplete && (_animation == null || !_animation.isPlaying))
		{
			Finish();
		}
	}

	private void Finish()
	{
		_isComplete = true;
		if (AnimationComplete != null)
		{
			AnimationComplete(animId);
		}
	}
}
