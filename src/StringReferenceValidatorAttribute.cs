using System;

/// <summary>
/// Marks a field that holds a localization key of the given package; maxLength 0 sets no length
/// limit on the text.
/// </summary>
public class StringReferenceValidatorAttribute : Attribute
{
	public string package;
	public int maxLength;
	public bool allowEmpty;

	public StringReferenceValidatorAttribute(string package, int maxLength = 0, bool allowEmpty = false)
	{
		this.package = package;
		this.maxLength = maxLength;
		this.allowEmpty = allowEmpty;
	}
}
