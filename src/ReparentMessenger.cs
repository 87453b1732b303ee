/*
 * Tells every ancestor listener when this object arrives under it or leaves it, on Start, on each
 * parent change and on destroy.
 */
using System.Collections.Generic;
using UnityEngine;

public class ReparentMessenger : MonoBehaviour
{
	HashSet<IReparentedChildListener> _listeners = new HashSet<IReparentedChildListener>();

	void Start()
	{
		NotifyChanges();
	}

	void OnDestroy()
	{
		if (_listeners.Count > 0)
		{
			foreach (IReparentedChildListener listener in _listeners)
			{
				listener.OnChildRemoved(this);
			}
		}
	}

	void OnTransformParentChanged()
	{
		NotifyChanges();
	}

	void NotifyChanges()
	{
		HashSet<IReparentedChildListener> newListeners = new HashSet<IReparentedChildListener>();
		for (Transform parent = transform.parent; parent != null; parent = parent.parent)
		{
			IReparentedChildListener listener = parent.GetComponent<IReparentedChildListener>();
			if (listener != null)
				newListeners.Add(listener);
		}

		// Every old listener hears a removal before any new one hears an add, so a listener that
		// remains an ancestor gets both, removed and then added again.
		if (_listeners.Count > 0)
		{
			foreach (IReparentedChildListener listener in _listeners)
			{
				listener.OnChildRemoved(this);
			}
		}

		if (newListeners.Count > 0)
		{
			foreach (IReparentedChildListener listener in newListeners)
			{
				listener.OnChildAdded(this);
			}
		}

		_listeners = newListeners;
	}
}
