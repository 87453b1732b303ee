using System;

/// <summary>
/// Names the wire tag under which a record type is nested in its base type, and that base.
/// </summary>
[AttributeUsage(AttributeTargets.Class, Inherited = false)]
public class ProtoDerivedFromDataAttribute : Attribute
{
	public int tag;
	public Type baseType;

	public ProtoDerivedFromDataAttribute(int tag, Type baseType)
	{
		this.tag = tag;
		this.baseType = baseType;
	}
}
