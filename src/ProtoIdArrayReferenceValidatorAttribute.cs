using System;

/// <summary>
/// Marks an array of record ids; each must name a record of type (or of alternateType).
/// </summary>
public class ProtoIdArrayReferenceValidatorAttribute : Attribute
{
	public Type type;
	public bool allowEmpty;
	public Type alternateType;

	public ProtoIdArrayReferenceValidatorAttribute(Type type, bool allowEmpty = false, Type alternateType = null)
	{
		this.type = type;
		this.allowEmpty = allowEmpty;
		this.alternateType = alternateType;
	}
}
