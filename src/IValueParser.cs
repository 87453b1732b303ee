/// <summary>
/// A value that can be filled in from the text fields of one entry (see ObjectValueParser).
/// </summary>
public interface IValueParser
{
	/// <summary>
	/// Fills this object from the entry's fields; false when they do not parse.
	/// </summary>
	bool Parse(string[] unparsedValues);
}
