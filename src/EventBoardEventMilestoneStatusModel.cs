/// <summary>
/// One milestone of an event board event: the event, the milestone's index, and whether it is
/// drawn as the big (last) milestone.
/// </summary>
public class EventBoardEventMilestoneStatusModel
{
	public EventBoardEvent Event { get; private set; }
	public int Index { get; private set; }
	public bool IsBig { get; private set; }

	public EventBoardEventMilestoneStatusModel(EventBoardEvent boardEvent, int index, bool isBig)
	{
		Event = boardEvent;
		Index = index;
		IsBig = isBig;
	}
}
