using System;

/// <summary>
/// Marks a field that holds a record id; the id must name a record of type (or of alternateType).
/// The same check is open to expressions as isProtoId('type'), which tests the context's "value".
/// </summary>
public class ProtoIdReferenceValidator : Attribute
{
	public Type type;
	public bool allowEmpty;
	public Type alternateType;

	public ProtoIdReferenceValidator()
	{
	}

	public ProtoIdReferenceValidator(Type type, bool allowEmpty = false, Type alternateType = null)
	{
		this.type = type;
		this.allowEmpty = allowEmpty;
		this.alternateType = alternateType;
	}

	/// <summary>
	/// isProtoId('type'): true when the context variable "value" is the id of a loaded record of
	/// the named type.
	/// </summary>
	public static object IsProtoId(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("isProtoId", args, new string[] { "type" });
		object value;
		if (evalContext == null || evalContext.Variables == null || !evalContext.Variables.TryGetValue("value", out value))
		{
			return false;
		}
		string id = value as string;
		Type recordType = typeof(ProtoData).Assembly.GetType(args[0] as string ?? string.Empty);
		if (string.IsNullOrEmpty(id) || recordType == null)
		{
			return false;
		}
		ProtoData data = SVProtoDatabase.GetDataByID(id);
		return data != null && recordType.IsInstanceOfType(data);
	}
}
