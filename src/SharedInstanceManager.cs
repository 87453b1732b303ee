/*
 * Caches one Unity clone per source object and string key, so every request for the same object
 * with the same key gets the same instance. Clones are grouped by the requested type T, and within
 * each group they are keyed by the source's hash code plus the key. Awake registers the singleton
 * only when the component is exactly this class.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Collection of C#-like dictionaries for managing shared objects and obtaining C# like instances.
/// Intended for very few uses
/// </summary>
public class SharedInstanceManager : MonoBehaviour
{
    // objects, unique by key
    private Dictionary<Type, Dictionary<string, UnityEngine.Object>> _dict =
        new Dictionary<Type, Dictionary<string, UnityEngine.Object>>();

	private static SharedInstanceManager _instance;
	public static SharedInstanceManager Instance { get { return _instance; } }

    void Awake()
    {
        if (GetType() == typeof(SharedInstanceManager))
        {
            _instance = this;
        }
    }

    public T GetSharedInstanceForObjectAndKey<T>(T obj, string key)
        where T : UnityEngine.Object
    {
        var type = typeof(T);
        Dictionary<string, UnityEngine.Object> objDict = null;
        if (!_dict.TryGetValue(type, out objDict))
        {
            objDict = new Dictionary<string, UnityEngine.Object>();
            _dict[type] = objDict;
        }

        var objKey = BuildKey(obj, key);
        T retVal = null;
        UnityEngine.Object existingObj = null;
        if (objDict.TryGetValue(objKey, out existingObj))
        {
            retVal = existingObj as T;
        }
        else
        {
            // new instance
            retVal = (T)UnityEngine.Object.Instantiate(obj);
            // The first request for a pair clones the source and stores it, and later requests
            // return that clone; nothing here removes entries.
            objDict[objKey] = retVal;
        }

        return retVal;
    }

    private string BuildKey(UnityEngine.Object obj, string key)
    {
        return obj.GetHashCode() + "_" + key;
    }
}
