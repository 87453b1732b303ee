/*
 * Keeps Unity objects grouped first by a type key and then by object name, so they can be fetched
 * by type and name. The serialized parallel lists lookupKeys and lookupObjects hold the saved
 * form, and _objectLookupDict is the runtime form: ConvertListsToDictionary builds it from the
 * lists, and ConvertDictionaryToLists writes it back. AddObject and GetObjectByName both rebuild
 * the dictionary from the lists when it is empty. The constructor publishes the instance through
 * the static Instance, and OnDestroy clears it.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class AssetReferenceManager : MonoBehaviour
{
	/// <summary>
	/// Set only when the exact type is AssetReferenceManager, so a subclass never takes it.
	/// </summary>
	public static AssetReferenceManager Instance;

	[SerializeField]
	private List<string> lookupKeys;

	[SerializeField]
	private List<ListWrapper> lookupObjects;

	Dictionary<string, Dictionary<string, Object>> _objectLookupDict = new Dictionary<string, Dictionary<string, Object>>();

	public AssetReferenceManager()
	{
		if (this.GetType() == typeof(AssetReferenceManager))
		{
			Instance = this;
		}
	}

	public void OnDestroy()
	{
		Instance = null;
	}

	public void ConvertListsToDictionary()
	{
		// Pairs keys and lists by index and stops at the shorter list, so extra keys or lists are
		// ignored. Each inner dictionary is replaced, and a repeated name in one list keeps the
		// later object.
		for (int i = 0; i < Mathf.Min(lookupKeys.Count, lookupObjects.Count); ++i)
		{
			_objectLookupDict[lookupKeys[i]] = new Dictionary<string, Object>();
			foreach (Object o in lookupObjects[i].list)
			{
				_objectLookupDict[lookupKeys[i]][o.name] = o;
			}
		}
	}

	public void ConvertDictionaryToLists()
	{
		if (lookupKeys == null)
		{
			lookupKeys = new List<string>();
		}

		if (lookupObjects == null)
		{
			lookupObjects = new List<ListWrapper>();
		}


		// Both lists are rebuilt in dictionary order, which keeps key i paired with list i.
		lookupKeys.Clear();
		lookupObjects.Clear();
		foreach (KeyValuePair<string, Dictionary<string, Object>> typeObjectsPair in _objectLookupDict)
		{
			lookupKeys.Add(typeObjectsPair.Key);
			lookupObjects.Add(new ListWrapper(typeObjectsPair.Value.Values.ToList()));
		}
	}

	public void AddObject<T>(T newObject) where T : Object
	{
		// Make sure the lookup dictionary has been loaded first
		if ((_objectLookupDict == null || _objectLookupDict.Count == 0) && lookupKeys != null && lookupObjects != null)
		{
			ConvertListsToDictionary();
		}

		// Check if we have this type entered before
		if (!_objectLookupDict.ContainsKey(WellezoConvert.ToStringInvariant(typeof(T))))
		{
			_objectLookupDict.Add(WellezoConvert.ToStringInvariant(typeof(T)), new Dictionary<string, Object>());
		}

		// Do we already have this game object entered?
		if (_objectLookupDict[WellezoConvert.ToStringInvariant(typeof(T))].ContainsKey(newObject.name))
		{
			// A name already stored under this type keeps the first object, and the lists are not
			// rewritten.
			return;
		}

		// Add our game object to its corresponding type
		_objectLookupDict[WellezoConvert.ToStringInvariant(typeof(T))].Add(newObject.name, newObject);
		ConvertDictionaryToLists();
	}

	public T GetObjectByName<T>(string objectName) where T : Object
	{
		if (_objectLookupDict == null || _objectLookupDict.Count == 0)
		{
			ConvertListsToDictionary();
		}

		// Do we have this type?
		if (_objectLookupDict.ContainsKey(WellezoConvert.ToStringInvariant(typeof(T))))
		{
			// Do we have this object?
			if (_objectLookupDict[WellezoConvert.ToStringInvariant(typeof(T))].ContainsKey(objectName))
			{
				// The as cast gives null when the stored object is not a T.
				return _objectLookupDict[WellezoConvert.ToStringInvariant(typeof(T))][objectName] as T;
			}
		}

		return null;
	}
}
