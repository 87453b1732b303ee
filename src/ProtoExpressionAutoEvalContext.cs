using System.Collections.Generic;
using System.Reflection;

/// <summary>
/// A context that takes its variables from the record the expression belongs to: a name not in
/// Variables is read from the owner's public field or property of that name.
/// </summary>
public class ProtoExpressionAutoEvalContext : ProtoExpressionEvalContext
{
	private readonly object _owner;

	public ProtoExpressionAutoEvalContext(object owner, bool isEditor = false, Dictionary<string, object> variables = null)
		: base(isEditor, variables)
	{
		_owner = owner;
	}

	public override bool TryGetVariable(string name, out object value)
	{
		if (base.TryGetVariable(name, out value))
		{
			return true;
		}
		if (_owner == null)
		{
			return false;
		}
		const BindingFlags flags = BindingFlags.Public | BindingFlags.Instance;
		PropertyInfo property = _owner.GetType().GetProperty(name, flags);
		if (property != null && property.GetIndexParameters().Length == 0)
		{
			value = property.GetValue(_owner, null);
			return true;
		}
		FieldInfo field = _owner.GetType().GetField(name, flags);
		if (field != null)
		{
			value = field.GetValue(_owner);
			return true;
		}
		return false;
	}
}
