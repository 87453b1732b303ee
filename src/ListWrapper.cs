/*
 * Serializable holder that lets a list of Unity objects be serialized as one field.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

[Serializable]
public class ListWrapper
{
	public List<UnityEngine.Object> list;

	public ListWrapper(List<UnityEngine.Object> newList)
	{
		list = newList;
	}
}
