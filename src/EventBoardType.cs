/// <summary>
/// Three board kinds, GOAL, BOOSTED_GOAL and BONUS, numbered 0 to 2 in declaration order.
/// </summary>
public enum EventBoardType
{
	GOAL,
	BOOSTED_GOAL,
	BONUS,
}
