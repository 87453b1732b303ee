/// <summary>
/// Why a node of a tree is locked.
/// </summary>
public enum LockCondition
{
	NONE,
	COMING_SOON
}
