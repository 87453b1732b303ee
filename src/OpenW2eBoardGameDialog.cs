/*
 * Opens the game-board reward wheel dialog when the reward wheel feature is on, and completes at
 * once either way.
 */
using UnityEngine;

public class OpenW2eBoardGameDialog : SVProtoActionController
{
    public OpenW2eBoardGameDialog(SVProtoAction data) : base(data)
    {

    }

    public override void Start()
    {
		if (RewardWheelManager.FEATURE_ON)
              RewardWheelManager.Instance.OpenGameBoardWheelDialog();

        _isComplete = true;
    }
}
