using System;

/// <summary>Enum helpers.</summary>
public static class EnumUtil
{
	/// <summary>The number of the enum value with that name (case ignored), or -1 when there is none.</summary>
	public static int GetEnumStringAsInt(string name, Type enumType)
	{
		try
		{
			return Convert.ToInt32(Enum.Parse(enumType, name, true));
		}
		catch (ArgumentException)
		{
			return -1;
		}
	}
}
