using System;

/// <summary>
/// The description that the data editor shows for a record field.
/// </summary>
public class ProtoTooltipDescriptionAttribute : Attribute
{
	public string description;

	public ProtoTooltipDescriptionAttribute(string description)
	{
		this.description = description;
	}
}
