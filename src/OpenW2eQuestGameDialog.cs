/*
 * Opens the quest reward wheel dialog if the feature is on, and completes at once either way.
 */
using UnityEngine;

public class OpenW2eQuestGameDialog : SVProtoActionController
{
    public OpenW2eQuestGameDialog(SVProtoAction data) : base(data)
    {

    }

    public override void Start()
    {
		if (RewardWheelManager.FEATURE_ON)
            RewardWheelManager.Instance.OpenQuestWheelDialog();

        _isComplete = true;
    }
}
