/// <summary>
/// Told by a ReparentMessenger below it when that object enters or leaves its hierarchy.
/// </summary>
public interface IReparentedChildListener
{
	void OnChildAdded(ReparentMessenger messenger);
	void OnChildRemoved(ReparentMessenger messenger);
}
