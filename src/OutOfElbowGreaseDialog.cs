using UnityEngine;

/// <summary>
/// The dialog offered when the player runs out of elbow grease. It is offered at most once a day,
/// once elbow grease is unlocked; opening it records the day.
/// </summary>
public class OutOfElbowGreaseDialog : MonoBehaviour
{
	private const string ShownDayFlag = "OutOfElbowGreaseDialogDay";

	private static int Today
	{
		get { return (int)(SVTime.CurrentUnix() / 86400L); }
	}

	public static bool IsEligible()
	{
		return GameExpression.isElbowGreaseUnlocked() && InventoryHelper.GetFlag(ShownDayFlag) != Today;
	}

	private void Start()
	{
		InventoryHelper.SetFlag(ShownDayFlag, Today);
	}
}
