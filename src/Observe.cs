using System;

/// <summary>
/// Marks a view model property to be checked at the given frequency; a change (or every check,
/// with alwaysNew) notifies the bindings.
/// </summary>
[AttributeUsage(AttributeTargets.Property)]
public class Observe : Attribute
{
	public readonly ObserveFrequency frequency;
	public bool alwaysNew;

	public Observe(ObserveFrequency frequency)
	{
		this.frequency = frequency;
	}
}
