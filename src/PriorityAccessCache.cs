using System.Collections.Generic;

/// <summary>
/// A cache of at most capacity entries: a Get or Add makes an entry the most recently used, and
/// adding to a full cache drops the least recently used one.
/// </summary>
public class PriorityAccessCache<TKey, TValue>
{
	private readonly int _capacity;
	private readonly Dictionary<TKey, LinkedListNode<KeyValuePair<TKey, TValue>>> _nodes = new Dictionary<TKey, LinkedListNode<KeyValuePair<TKey, TValue>>>();
	// Most recently used first.
	private readonly LinkedList<KeyValuePair<TKey, TValue>> _order = new LinkedList<KeyValuePair<TKey, TValue>>();

	public PriorityAccessCache(int capacity)
	{
		_capacity = capacity;
	}

	public bool IsAtCapacity()
	{
		return _nodes.Count >= _capacity;
	}

	/// <summary>The cached value, or the default when the key is not cached.</summary>
	public TValue Get(TKey key)
	{
		LinkedListNode<KeyValuePair<TKey, TValue>> node;
		if (key == null || !_nodes.TryGetValue(key, out node))
		{
			return default(TValue);
		}
		_order.Remove(node);
		_order.AddFirst(node);
		return node.Value.Value;
	}

	public void Add(TKey key, TValue value)
	{
		LinkedListNode<KeyValuePair<TKey, TValue>> node;
		if (_nodes.TryGetValue(key, out node))
		{
			_order.Remove(node);
		}
		else if (_nodes.Count >= _capacity && _order.Last != null)
		{
			_nodes.Remove(_order.Last.Value.Key);
			_order.RemoveLast();
		}
		node = _order.AddFirst(new KeyValuePair<TKey, TValue>(key, value));
		_nodes[key] = node;
	}
}
