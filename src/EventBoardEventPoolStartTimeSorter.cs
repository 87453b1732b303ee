/// <summary>
/// Orders pools by item start time, putting nulls last.
/// </summary>
public class EventBoardEventPoolStartTimeSorter : System.Collections.Generic.Comparer<EventBoardEventPool>
{
  public EventBoardEventPoolStartTimeSorter()
  {
  }

  public override int Compare(EventBoardEventPool a, EventBoardEventPool b)
  { 
    if(a == null) { if(b == null) return 0; else return 1;}
    if(b == null) { return -1; }
    
    // Timestamps are compared directly, so large values keep their order.
    return a.PoolItemStartTimestamp.CompareTo(b.PoolItemStartTimestamp);
  }
}
