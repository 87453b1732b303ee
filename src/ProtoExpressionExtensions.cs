using System;
using System.Globalization;

/// <summary>
/// Null-safe helpers for expression fields, which are null where the data leaves them out.
/// </summary>
public static class ProtoExpressionExtensions
{
	public static bool IsNullOrEmpty(this ProtoExpression expression)
	{
		return expression == null || expression.rpnStream == null || expression.rpnStream.Length == 0;
	}

	/// <summary>
	/// The expression's value as a number (a time stamp or a count); 0 when it has none.
	/// </summary>
	public static long EvaluateOrDefault(this ProtoExpression expression)
	{
		return expression.EvaluateOrDefault(0L);
	}

	/// <summary>
	/// Evaluates the expression and converts the result to T; an empty expression, a null result,
	/// a failed evaluation or a result that does not convert gives defaultValue.
	/// </summary>
	public static T EvaluateOrDefault<T>(this ProtoExpression expression, T defaultValue, ProtoExpressionEvalContext evalContext = null)
	{
		if (expression.IsNullOrEmpty())
		{
			return defaultValue;
		}
		try
		{
			object result = expression.RPNEvaluate(evalContext);
			if (result is T)
			{
				return (T)result;
			}
			if (result == null)
			{
				return defaultValue;
			}
			return (T)Convert.ChangeType(result, typeof(T), CultureInfo.InvariantCulture);
		}
		catch (Exception e)
		{
			UnityEngine.Debug.LogWarning("Expression '" + expression + "' failed: " + e.Message);
			return defaultValue;
		}
	}
}
