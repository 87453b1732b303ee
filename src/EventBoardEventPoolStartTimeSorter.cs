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
    
    // Each timestamp is cast to int before subtracting, so large values may overflow and invert
    // the order.
    return (int)a.PoolItemStartTimestamp-(int)b.PoolItemStartTimestamp;
  }
}
