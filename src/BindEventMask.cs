/*
 * Declares an empty property attribute and a serializable holder for a requirement check's flag,
 * negation, property name and required value.
 */
using UnityEngine;

public class BindEventMask : PropertyAttribute
{
	public BindEventMask ()
	{
	}
}

[System.Serializable]
public class BindRequirements
{
	public bool checkRequirements;
	public bool negateLogic;
	public string requirementProperty;
	public string requiredValue;
}
