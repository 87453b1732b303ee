// A small replacement of the NGUI widget library's EventDelegate, written from its callers: a call set up
// in a view (a prefab) that a widget's event runs: the method methodName of target, given the objects of
// its parameters (a view's UIInput, say). Nothing else of NGUI's delegate is kept.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[Serializable]
public class EventDelegate
{
	[Serializable]
	public class Parameter
	{
		public UnityEngine.Object obj;
	}

	public MonoBehaviour target;
	public string methodName;
	public Parameter[] parameters = new Parameter[0];

	/// <summary>Calls the method with the parameters' objects; an exception it throws is logged, as Unity does.</summary>
	public void Execute()
	{
		if (target == null || string.IsNullOrEmpty(methodName)) return;
		int count = parameters == null ? 0 : parameters.Length;
		MethodInfo method = Array.Find(target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic),
			m => m.Name == methodName && m.GetParameters().Length == count);
		if (method == null)
		{
			Debug.LogError("EventDelegate: " + target.GetType().Name + " has no " + methodName + " taking " + count);
			return;
		}
		object[] args = new object[count];
		for (int i = 0; i < count; i++) args[i] = parameters[i].obj;
		try
		{
			method.Invoke(target, args);
		}
		catch (TargetInvocationException e)
		{
			Debug.LogException(e.InnerException ?? e);
		}
	}

	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		foreach (EventDelegate del in list.ToArray())
		{
			if (del != null) del.Execute();
		}
	}
}
