/*
 * Forwards reparenting callbacks to C# events, so any code can react without its own listener
 * component. The static helpers add the component on the first subscribe and detach handlers
 * later.
 */
using System;
using UnityEngine;

public class GenericReparentingListener : MonoBehaviour, IReparentedChildListener
{
	public event Action<ReparentMessenger> OnAdded;
	public event Action<ReparentMessenger> OnRemoved;

	public void OnChildAdded(ReparentMessenger messenger)
	{
		if (OnAdded != null)
			OnAdded(messenger);
	}

	public void OnChildRemoved(ReparentMessenger messenger)
	{
		if (OnRemoved != null)
			OnRemoved(messenger);
	}

	/// <summary>
	/// A null object is ignored. Subscribing the same handler twice adds it twice, so it must be
	/// removed twice.
	/// </summary>
	public static void SubscribeToReparentMessages(GameObject obj, Action<ReparentMessenger> addHandler, Action<ReparentMessenger> removeHandler)
	{
		if (obj == null)
			return;

		GenericReparentingListener listener = obj.GetComponent<GenericReparentingListener>();
		if (listener == null)
			listener = obj.AddComponent<GenericReparentingListener>();

		if (addHandler != null)
			listener.OnAdded += addHandler;
		if (removeHandler != null)
			listener.OnRemoved += removeHandler;
	}

	public static void UnsubscribeFromReparentMessages(GameObject obj, Action<ReparentMessenger> addHandler, Action<ReparentMessenger> removeHandler)
	{
		if (obj == null)
			return;

		// Does not add a component, so unsubscribing from an object that was never subscribed to
		// does nothing.
		GenericReparentingListener listener = obj.GetComponent<GenericReparentingListener>();
		if (listener == null)
			return;

		listener.OnAdded -= addHandler;
		listener.OnRemoved -= removeHandler;
	}

}
