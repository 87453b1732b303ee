public class BHeap<V>
{
  // The priority queue implementation is a b-heap with 4-children
  // Utilized the pseudo code from wikipedia: https://en.wikipedia.org/wiki/B-heap
  
  // The bheap implementation is highly unrolled and had to be rolled back in favor of readability.
  // which might lead to performance issues down the road.
  // For consideration of unrolling again: https://play.golang.org/p/goWKdEwW2C
  
  struct HeapItem
  {
    public long priority;
    public V item;
    public HeapItem(long priority, V item)
    {
      this.priority = priority;
      this.item = item;
    }    
  };

  const int NUM_CHILDREN = 4;
  const int TOP = 0;
  HeapItem[] _heap;
  
  public BHeap(int capacity)
  {
    _heap = new HeapItem[capacity];
  }
  
  public int Count { get; private set; }
  public bool IsEmpty { get { return Count == 0; } }
  /// <summary>
  /// Reads slot 0 even when the heap is empty, so callers check Count or IsEmpty first; on an empty
  /// heap it returns a stale or default value.
  /// </summary>
  public long TopPriority() { return _heap[TOP].priority; }
  public V Peek() { return _heap[TOP].item; }

  public V Pop()
  {
    if (Count == 0) return default(V);
    Count--;
    // Moving the last item to the top and the old top to slot Count leaves the popped item just
    // past the live range, so it is returned from there after the sift-down.
    Swap(TOP, Count);
    
    // Fix up the heap - push items downwards until the heap is ordered
    int parent = 0, smallestChild = parent;
    // Children of node i sit at 4i+1 through 4i+4; for example node 2 has children 9 to 12.
    int children = parent * NUM_CHILDREN + 1;
    
    // Bounding by Count keeps the popped item at index Count out of the comparison.
    for (int child = children; child < Count && child < children + NUM_CHILDREN; ++child)
      smallestChild = (_heap[smallestChild].priority < _heap[child].priority) ? smallestChild : child;
    
    // Each step moves the parent down to its smallest child until no child is smaller, which
    // restores the min-heap order.
    while (parent != smallestChild)
    {
      Swap(parent, smallestChild);
      parent = smallestChild;
      children = parent * NUM_CHILDREN + 1;
      
      for (int child = children; child < Count && child < children + NUM_CHILDREN; ++child)
        smallestChild = (_heap[smallestChild].priority < _heap[child].priority) ? smallestChild : child;
    }

    return _heap[Count].item;
  }

  /// <summary>
  /// There is no growth here, so pushing when Count equals the capacity throws
  /// IndexOutOfRangeException.
  /// </summary>
  public void Push(long priority, V item)
  {
    _heap[Count].priority = priority;
    _heap[Count].item = item;
    
    // Start at the end of the heap and percolate upwards
    int child = Count, parent = (child - 1) / NUM_CHILDREN; 
    while (child > 0 && _heap[child].priority < _heap[parent].priority)
    {
      Swap(child, parent);
      child = parent;
      parent = (child - 1) / NUM_CHILDREN; 
    }
    Count++;
  }

  void Swap(int a, int b)
  {
    HeapItem tmp = _heap[a];
    _heap[a] = _heap[b];
    _heap[b] = tmp;
  }
}
