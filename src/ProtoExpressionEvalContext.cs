using System.Collections.Generic;

/// <summary>
/// What an expression is evaluated against: the variables its tokens name, and whether it runs in
/// the editor, where functions must not touch the running game.
/// </summary>
public class ProtoExpressionEvalContext
{
	public bool IsEditor { get; set; }
	public Dictionary<string, object> Variables { get; set; }

	public ProtoExpressionEvalContext()
	{
	}

	public ProtoExpressionEvalContext(bool isEditor, Dictionary<string, object> variables)
	{
		IsEditor = isEditor;
		Variables = variables;
	}

	public virtual bool TryGetVariable(string name, out object value)
	{
		value = null;
		return Variables != null && Variables.TryGetValue(name, out value);
	}
}
