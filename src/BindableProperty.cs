/*
 * Attributes that mark a field as bindable, either as a property name or as a function name, or
 * mark a member as unbindable.
 */
using UnityEngine;

public class BindableProperty : PropertyAttribute
{
	public enum PropertyType
	{
		Property,
		Function
	}
	
	public PropertyType type;
	
	public BindableProperty(PropertyType type = PropertyType.Property)
	{
		this.type = type;
	}
}

public class Unbindable : System.Attribute
{
	public Unbindable()
	{
	}
}
