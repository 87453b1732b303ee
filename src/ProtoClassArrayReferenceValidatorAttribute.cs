using System;

/// <summary>
/// Marks an array field whose entries must be records of the given class.
/// </summary>
public class ProtoClassArrayReferenceValidatorAttribute : Attribute
{
	public Type type;
	public bool allowEmpty;

	public ProtoClassArrayReferenceValidatorAttribute(Type type, bool allowEmpty)
	{
		this.type = type;
		this.allowEmpty = allowEmpty;
	}
}
