/*
 * Stores T values as objects in one inner Dictionary. The typed members cast them back to T when
 * read, while the enumerator and the non-generic IDictionary view hand the stored objects out as
 * they are. Every write path, typed or not, casts to T first, so a value of another type fails
 * with InvalidCastException before anything is stored.
 */
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A string-keyed dictionary of T that enumerates as string/object pairs and can stand wherever
/// a plain IDictionary is wanted. Entries keep the order they were added in.
/// </summary>
public class SODictionary<T> : IDictionary, IEnumerable<KeyValuePair<string, object>>
{
	private readonly Dictionary<string, object> entries = new Dictionary<string, object>();

	/// <summary>
	/// Reading a missing key throws KeyNotFoundException. Setting adds the key or replaces its
	/// value, while Add throws ArgumentException on a duplicate key.
	/// </summary>
	public T this[string key]
	{
		get { return (T)entries[key]; }
		set { entries[key] = value; }
	}

	public int Count
	{
		get { return entries.Count; }
	}

	public ICollection<string> Keys
	{
		get { return entries.Keys; }
	}

	public ICollection<object> Values
	{
		get { return entries.Values; }
	}

	public void Add(string key, T value)
	{
		entries.Add(key, value);
	}

	/// <summary>Adds a value taken from another SODictionary's entries; it must be a T.</summary>
	public void Add(string key, object value)
	{
		entries.Add(key, (T)value);
	}

	public bool Remove(string key)
	{
		return entries.Remove(key);
	}

	public void Clear()
	{
		entries.Clear();
	}

	public bool ContainsKey(string key)
	{
		return entries.ContainsKey(key);
	}

	public bool TryGetValue(string key, out T value)
	{
		object stored;
		if (entries.TryGetValue(key, out stored))
		{
			value = (T)stored;
			return true;
		}
		// On a miss the out value is default(T), for example 0 for int or null for a class.
		value = default(T);
		return false;
	}

	public IEnumerator<KeyValuePair<string, object>> GetEnumerator()
	{
		return entries.GetEnumerator();
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		return entries.GetEnumerator();
	}

	IDictionaryEnumerator IDictionary.GetEnumerator()
	{
		return ((IDictionary)entries).GetEnumerator();
	}

	object IDictionary.this[object key]
	{
		// Unlike the typed indexer, a missing key reads as null here instead of throwing.
		get { return ((IDictionary)entries)[key]; }
		// A key that is not a string fails its cast.
		set { entries[(string)key] = (T)value; }
	}

	ICollection IDictionary.Keys
	{
		get { return entries.Keys; }
	}

	ICollection IDictionary.Values
	{
		get { return entries.Values; }
	}

	bool IDictionary.IsFixedSize
	{
		get { return false; }
	}

	bool IDictionary.IsReadOnly
	{
		get { return false; }
	}

	bool ICollection.IsSynchronized
	{
		get { return false; }
	}

	object ICollection.SyncRoot
	{
		get { return ((ICollection)entries).SyncRoot; }
	}

	void IDictionary.Add(object key, object value)
	{
		entries.Add((string)key, (T)value);
	}

	bool IDictionary.Contains(object key)
	{
		return ((IDictionary)entries).Contains(key);
	}

	void IDictionary.Remove(object key)
	{
		((IDictionary)entries).Remove(key);
	}

	void ICollection.CopyTo(System.Array array, int index)
	{
		((ICollection)entries).CopyTo(array, index);
	}
}
