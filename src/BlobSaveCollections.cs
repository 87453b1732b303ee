/*
 * BlobSaveDictionary and BlobSaveList wrap a string-keyed Dictionary and an object List, and hold
 * only the value kinds IsSupportedType allows: null, strings, non-char primitives and each other.
 * The typed Add overloads insert directly, while the enumerator constructors copy an existing
 * collection, turning nested Dictionary<string, object> and List<object> into new wrappers when
 * deepCopy is true and throwing NotSupportedException for anything else. Through the non-generic
 * IDictionary and IList interfaces they act read-only: mutators throw InvalidOperationException,
 * while reads, counts and enumeration forward to the inner collection. The Internal properties
 * hand out the inner collections themselves, which callers can change without these checks.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class BlobSaveDictionary : IDictionary
{
    private readonly Dictionary<string, object> internalDictionary = new Dictionary<string, object>();

    //constructors

    public BlobSaveDictionary() { }

    /// <summary>
    /// Reads the enumerator from its current position; a non-string key makes the cast throw
    /// InvalidCastException, and a duplicate key throws ArgumentException partway through, with
    /// earlier entries already added.
    /// </summary>
    public BlobSaveDictionary(IDictionaryEnumerator collection, bool deepCopy = true) 
    {
        while (collection.MoveNext())
        {
            AddObject((string)collection.Key, collection.Value, deepCopy);
        }
    }


    //helper properties

    public Dictionary<string, object> InternalDictionary
    {
        // Returns the live inner dictionary, not a copy.
        get { return internalDictionary; }
    }



    //safe methods for adding to dictionary

    public void Add(string key, BlobSaveDictionary value)
    {
        // Like Dictionary.Add, a duplicate key throws ArgumentException and a null key
        // ArgumentNullException; a null value is stored as null.
        this.internalDictionary.Add(key, value);
    }

    public void Add(string key, BlobSaveList value)
    {
        this.internalDictionary.Add(key, value);
    }

    public void Add(string key, string value)
    {
        this.internalDictionary.Add(key, value);
    }

    public void Add(string key, bool value)
    {
        this.internalDictionary.Add(key, value);
    }

    public void Add(string key, sbyte value)
    {
        this.internalDictionary.Add(key, value);
    }

    public void Add(string key, byte value)
    {
        this.internalDictionary.Add(key, value);
    }

    public void Add(string key, short value)
    {
        this.internalDictionary.Add(key, value);
    }

    public void Add(string key, ushort value)
    {
        this.internalDictionary.Add(key, value);
    }

    /// <summary>
    /// Each numeric overload stores a boxed value of that exact type, so Add("n", (short)5) later
    /// reads back as a boxed short, not an int.
    /// </summary>
    public void Add(string key, int value)
    {
        this.internalDictionary.Add(key, value);
    }

    public void Add(string key, uint value)
    {
        this.internalDictionary.Add(key, value);
    }

    public void Add(string key, long value)
    {
        this.internalDictionary.Add(key, value);
    }

    public void Add(string key, ulong value)
    {
        this.internalDictionary.Add(key, value);
    }

    public void Add(string key, float value)
    {
        this.internalDictionary.Add(key, value);
    }

    public void Add(string key, double value)
    {
        this.internalDictionary.Add(key, value);
    }



    //helper methods

    private void AddObject(string key, object value, bool deepCopy)
    {
        // Supported values go in as they are, so a BlobSaveDictionary or BlobSaveList passed here
        // is stored by reference, not copied.
        if (!BlobSaveCollectionsUtil.IsSupportedType(value))
        {
            // These casts only match those exact generic arguments; a List<string> or
            // Dictionary<string, int> matches neither and ends in the exception below.
            var keyValues = value as Dictionary<string, object>;
            var items = value as List<object>;
            
            // With deepCopy false, even a matching nested collection is rejected.
            if (deepCopy && keyValues != null)
            {
                this.internalDictionary.Add(key, new BlobSaveDictionary(keyValues.GetEnumerator(), deepCopy));
            }
            else if (deepCopy && items != null)
            {
                this.internalDictionary.Add(key, new BlobSaveList(items.GetEnumerator(), deepCopy));
            }
            else
            {
                throw new NotSupportedException("You may only use BlobSaveDictionary, BlobSaveList, string, bool, null, or a numeric primitive type.");
            }
        }
        else
        {
            this.internalDictionary.Add(key, value);
        }
    }



    //safe IDictionary implementation

    void IDictionary.Add(object key, object value)
    {
        // Adding through the non-generic interface always throws; entries arrive through the typed
        // overloads, the constructor or InternalDictionary.
        throw new InvalidOperationException();
    }

    void IDictionary.Clear()
    {
        throw new InvalidOperationException();
    }

    void IDictionary.Remove(object key)
    {
        throw new InvalidOperationException();
    }

    bool IDictionary.Contains(object key)
    {
        // A non-string key becomes null through the cast, and ContainsKey(null) throws
        // ArgumentNullException.
        return this.internalDictionary.ContainsKey(key as string);
    }



    IDictionaryEnumerator IDictionary.GetEnumerator()
    {
        // Yields DictionaryEntry items, unlike the generic enumerator below.
        return ((IDictionary)this.internalDictionary).GetEnumerator();
    }

    /// <summary>
    /// Reported as fixed and read-only to interface callers, though the typed Add overloads can
    /// still grow the contents.
    /// </summary>
    bool IDictionary.IsFixedSize
    {
        get { return true; }
    }

    bool IDictionary.IsReadOnly
    {
        get { return true; }
    }

    #pragma warning disable 419 //disable cref warning
    /// <remarks>Uses <see cref="Dictionary{TKey, TValue}.Keys"/></remarks>
    #pragma warning restore 419

    ICollection IDictionary.Keys
    {
        get { return this.internalDictionary.Keys; }
    }

    #pragma warning disable 419 //disable cref warning
    /// <remarks>Uses <see cref="Dictionary{TKey, TValue}.Values"/></remarks>
    #pragma warning restore 419

    ICollection IDictionary.Values
    {
        get { return this.internalDictionary.Values; }
    }

    object IDictionary.this[object key]
    {
        // A missing key throws KeyNotFoundException; a non-string key turns into null and throws
        // ArgumentNullException.
        get { return this.internalDictionary[key as string]; }
        set { throw new InvalidOperationException(); }
    }

    void ICollection.CopyTo(Array array, int index)
    {
        ((ICollection)this.internalDictionary).CopyTo(array, index);
    }

    #pragma warning disable 419 //disable cref warning
    /// <remarks>Uses <see cref="Dictionary{TKey, TValue}.Count"/></remarks>
    #pragma warning restore 419

    int ICollection.Count
    {
        get { return this.internalDictionary.Count; }
    }

    bool ICollection.IsSynchronized
    {
        get { return ((ICollection)this.internalDictionary).IsSynchronized; }
    }

    object ICollection.SyncRoot
    {
        get { return ((ICollection)this.internalDictionary).SyncRoot; }
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        // Yields KeyValuePair<string, object> items.
        return this.internalDictionary.GetEnumerator();
    }
}

public class BlobSaveList : IList
{
    private readonly List<object> internalList = new List<object>();

    //constructors

    public BlobSaveList() { }

    /// <summary>
    /// Reads the enumerator from its current position; values go through the same checks as the
    /// dictionary's.
    /// </summary>
    public BlobSaveList(IEnumerator collection, bool deepCopy = true)
    {
        while (collection.MoveNext())
        {
            AddObject(collection.Current, deepCopy);
        }
    }



    //helper properties

    public List<object> InternalList
    {
        // Returns the live inner list, not a copy.
        get { return internalList; }
    }



    //safe methods for adding to list

    public void Add(BlobSaveDictionary value)
    {
        this.internalList.Add(value);
    }

    public void Add(BlobSaveList value)
    {
        this.internalList.Add(value);
    }

    /// <summary>
    /// A null string adds a null element.
    /// </summary>
    public void Add(string value)
    {
        this.internalList.Add(value);
    }

    public void Add(bool value)
    {
        this.internalList.Add(value);
    }

    public void Add(sbyte value)
    {
        this.internalList.Add(value);
    }

    public void Add(byte value)
    {
        this.internalList.Add(value);
    }

    public void Add(short value)
    {
        this.internalList.Add(value);
    }

    public void Add(ushort value)
    {
        this.internalList.Add(value);
    }

    public void Add(int value)
    {
        this.internalList.Add(value);
    }

    public void Add(uint value)
    {
        this.internalList.Add(value);
    }

    public void Add(long value)
    {
        this.internalList.Add(value);
    }

    public void Add(ulong value)
    {
        this.internalList.Add(value);
    }

    public void Add(float value)
    {
        this.internalList.Add(value);
    }

    public void Add(double value)
    {
        this.internalList.Add(value);
    }



    //helper methods

    private void AddObject(object value, bool deepCopy)
    {
        // Same rules as BlobSaveDictionary.AddObject: supported values by reference, known
        // collections copied only when deepCopy is true.
        if (!BlobSaveCollectionsUtil.IsSupportedType(value))
        {
            var keyValues = value as Dictionary<string, object>;
            var items = value as List<object>;
            
            if (deepCopy && keyValues != null)
            {
                this.internalList.Add(new BlobSaveDictionary(keyValues.GetEnumerator(), deepCopy));
            }
            else if (deepCopy && items != null)
            {
                this.internalList.Add(new BlobSaveList(items.GetEnumerator(), deepCopy));
            }
            else
            {
                throw new NotSupportedException("You may only use BlobSaveDictionary, BlobSaveList, string, bool, null, or a numeric primitive type.");
            }
        }
        else
        {
            this.internalList.Add(value);
        }
    }



    //safe IList implementation

    int IList.Add(object value)
    {
        // Every mutator on the non-generic IList throws; the typed Add overloads and the
        // constructor are the ways in.
        throw new InvalidOperationException();
    }

    void IList.Clear()
    {
        throw new InvalidOperationException();
    }

    void IList.Insert(int index, object value)
    {
        throw new InvalidOperationException();
    }

    void IList.Remove(object value)
    {
        throw new InvalidOperationException();
    }

    void IList.RemoveAt(int index)
    {
        throw new InvalidOperationException();
    }



    bool IList.Contains(object value)
    {
        // Compares with Equals on boxed values, so an int 1 does not match a stored long 1.
        return this.internalList.Contains(value);
    }

    int IList.IndexOf(object value)
    {
        return this.internalList.IndexOf(value);
    }

    bool IList.IsFixedSize
    {
        get { return true; }
    }

    bool IList.IsReadOnly
    {
        get { return true; }
    }

    #pragma warning disable 419 //disable cref warning
    /// <remarks>Uses <see cref="List{T}.Item"/></remarks>
    #pragma warning restore 419

    object IList.this[int index]
    {
        // An index outside 0..Count-1 throws ArgumentOutOfRangeException.
        get { return this.internalList[index]; }
        set { throw new InvalidOperationException(); }
    }

    void ICollection.CopyTo(Array array, int index)
    {
        ((ICollection)this.internalList).CopyTo(array, index);
    }

    #pragma warning disable 419 //disable cref warning
    /// <remarks>Uses <see cref="List{T}.Count"/></remarks>
    #pragma warning restore 419

    int ICollection.Count
    {
        get { return this.internalList.Count; }
    }

    bool ICollection.IsSynchronized
    {
        get { return ((ICollection)this.internalList).IsSynchronized; }
    }

    object ICollection.SyncRoot
    {
        get { return ((ICollection)this.internalList).SyncRoot; }
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return this.internalList.GetEnumerator();
    }
}

public static class BlobSaveCollectionsUtil
{
    public static bool IsSupportedType(object value)
    {
        // Null passes; char is rejected though it is primitive; IsPrimitive covers bool, the
        // integer types, float and double, while decimal is not primitive and fails.
        return (value == null || (!(value is char) && (value is BlobSaveDictionary || value is BlobSaveList || value is string || value.GetType().IsPrimitive)));
    }
}
