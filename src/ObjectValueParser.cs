using System;
using System.Collections.Generic;

/// <summary>
/// Parses text such as "3600,10;7200,18" into objects of a type that implements IValueParser:
/// entries are split on entrySeparator, each entry's fields on fieldSeparator.
/// </summary>
public static class ObjectValueParser
{
	/// <summary>
	/// The objects of the entries that parse; entries that do not are left out.
	/// </summary>
	public static object[] Parse(Type type, string text, string entrySeparator, string fieldSeparator)
	{
		bool allParsed;
		return Parse(type, text, entrySeparator, fieldSeparator, out allParsed);
	}

	private static object[] Parse(Type type, string text, string entrySeparator, string fieldSeparator, out bool allParsed)
	{
		List<object> parsed = new List<object>();
		allParsed = true;
		if (string.IsNullOrEmpty(text))
		{
			return parsed.ToArray();
		}
		foreach (string entry in text.Split(new string[] { entrySeparator }, StringSplitOptions.RemoveEmptyEntries))
		{
			IValueParser value = (IValueParser)Activator.CreateInstance(type);
			if (value.Parse(entry.Split(new string[] { fieldSeparator }, StringSplitOptions.None)))
			{
				parsed.Add(value);
			}
			else
			{
				allParsed = false;
			}
		}
		return parsed.ToArray();
	}

	/// <summary>
	/// isValidObjectValue('type'): true when the context variable "value" parses, every entry of
	/// it, as the named IValueParser type (entries split on ';', fields on ',').
	/// </summary>
	public static object IsValid(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("isValidObjectValue", args, new string[] { "type" });
		Type type = typeof(ObjectValueParser).Assembly.GetType(args[0] as string ?? string.Empty);
		object value;
		if (type == null || !typeof(IValueParser).IsAssignableFrom(type) || evalContext == null
			|| evalContext.Variables == null || !evalContext.Variables.TryGetValue("value", out value))
		{
			return false;
		}
		bool allParsed;
		Parse(type, value as string, ";", ",", out allParsed);
		return allParsed;
	}
}
