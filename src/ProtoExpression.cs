/*
 * Evaluates content data expressions, held as reverse Polish token lists, against a context.
 * RPNEvaluate walks the tokens once with a value stack: literals go to TryParseLiteral, operators
 * to ApplyOperator, and named calls to the function table that RegisterFunction fills; any other
 * token is resolved through the context. The function table is static and shared by every
 * expression, so a function must be registered before any expression calls it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// An expression from the content data, stored as a stream of tokens in reverse Polish order
/// (see OrderboardHelpers): "'text" is a string, "3" an int, "1.5" a float, "true"/"false" a
/// bool, an operator pops its operands, and "arg0 .. argN-1 N name ()" calls the function
/// registered under name. Any other token is a variable of the evaluation context.
/// </summary>
public class ProtoExpression
{
	/// <summary>
	/// ProtoExpressionExtensions treats a null or empty stream as absent; RPNEvaluate itself needs
	/// a non-null stream.
	/// </summary>
	public string[] rpnStream;

	private class FunctionEntry
	{
		public string argDescription;
		public ProtoExpressionFunction function;
	}

	private static readonly Dictionary<string, FunctionEntry> _functions = new Dictionary<string, FunctionEntry>();

	/// <summary>
	/// Makes fn callable from expressions as name; a later registration under the same name
	/// replaces the earlier one.
	/// </summary>
	public static void RegisterFunction(string name, string argDescription, ProtoExpressionFunction fn)
	{
		_functions[name] = new FunctionEntry { argDescription = argDescription, function = fn };
	}

	/// <summary>
	/// Throws when a function got another number of arguments than the names it expects.
	/// </summary>
	public static void CheckArgCount(string functionName, object[] args, params string[] argNames)
	{
		int given = args == null ? 0 : args.Length;
		if (given != argNames.Length)
		{
			throw new ArgumentException(string.Format("{0} takes {1} argument(s) ({2}) but was given {3}",
				functionName, argNames.Length, string.Join(", ", argNames), given));
		}
	}

	public object RPNEvaluate(ProtoExpressionEvalContext evalContext)
	{
		if (evalContext == null)
		{
			evalContext = new ProtoExpressionEvalContext();
		}
		Stack<object> stack = new Stack<object>();
		for (int i = 0; i < rpnStream.Length; i++)
		{
			string token = rpnStream[i];
			// A token followed by "()" is a function name, and the argument count sits on top of
			// the stack. For "2 3 2 f ()" this pops the count 2, then 3 into args[1] and 2 into
			// args[0], and pushes the result of f.
			if (i + 1 < rpnStream.Length && rpnStream[i + 1] == "()")
			{
				int count = Convert.ToInt32(stack.Pop());
				object[] args = new object[count];
				for (int a = count - 1; a >= 0; a--)
				{
					args[a] = stack.Pop();
				}
				FunctionEntry entry;
				if (!_functions.TryGetValue(token, out entry))
				{
					throw new InvalidOperationException("Unknown expression function " + token);
				}
				stack.Push(entry.function(evalContext, args));
				// Skips the "()" token so it is not read as a variable.
				i++;
				continue;
			}
			// Quoted strings are checked first, so "'true" and "'12" stay the strings "true" and
			// "12".
			if (token.Length > 0 && token[0] == '\'')
			{
				stack.Push(token.Substring(1));
				continue;
			}
			object literal;
			if (TryParseLiteral(token, out literal))
			{
				stack.Push(literal);
				continue;
			}
			if (token == "!")
			{
				stack.Push(!Convert.ToBoolean(stack.Pop(), CultureInfo.InvariantCulture));
				continue;
			}
			if (IsBinaryOperator(token))
			{
				// The right operand was pushed last, so it comes off first; "7 2 -" gives 7 - 2 =
				// 5.
				object right = stack.Pop();
				object left = stack.Pop();
				stack.Push(ApplyOperator(token, left, right));
				continue;
			}
			object variable;
			if (!evalContext.TryGetVariable(token, out variable))
			{
				throw new InvalidOperationException("Unknown expression variable " + token);
			}
			stack.Push(variable);
		}
		// An empty stream yields null; values left below the top are dropped.
		return stack.Count > 0 ? stack.Pop() : null;
	}

	private static bool TryParseLiteral(string token, out object value)
	{
		value = null;
		if (token == "true" || token == "false")
		{
			value = token == "true";
			return true;
		}
		// A literal must start with a digit, or with a '.' followed by more, so "-", "-3" and
		// names fall through to the operator and variable checks.
		if (token.Length == 0 || !(char.IsDigit(token[0]) || (token[0] == '.' && token.Length > 1)))
		{
			return false;
		}
		int i;
		long l;
		float f;
		// Tries the narrowest type first: "3" is an int, "3000000000" overflows int and becomes a
		// long, and "1.5f" has its f trimmed and becomes float 1.5.
		if (int.TryParse(token, NumberStyles.Integer, CultureInfo.InvariantCulture, out i))
		{
			value = i;
		}
		else if (long.TryParse(token, NumberStyles.Integer, CultureInfo.InvariantCulture, out l))
		{
			value = l;
		}
		else if (float.TryParse(token.TrimEnd('f', 'F'), NumberStyles.Float, CultureInfo.InvariantCulture, out f))
		{
			value = f;
		}
		return value != null;
	}

	private static bool IsBinaryOperator(string token)
	{
		switch (token)
		{
			case "+": case "-": case "*": case "/": case "%":
			case "<": case ">": case "<=": case ">=": case "==": case "!=":
			case "&&": case "||":
				return true;
		}
		return false;
	}

	private static object ApplyOperator(string op, object left, object right)
	{
		switch (op)
		{
			// Both operands are already evaluated, so && and || do not short-circuit.
			case "&&":
				return Convert.ToBoolean(left, CultureInfo.InvariantCulture) && Convert.ToBoolean(right, CultureInfo.InvariantCulture);
			case "||":
				return Convert.ToBoolean(left, CultureInfo.InvariantCulture) || Convert.ToBoolean(right, CultureInfo.InvariantCulture);
			case "==":
				return AreEqual(left, right);
			case "!=":
				return !AreEqual(left, right);
		}
		// Any string operand turns + into concatenation: "'a 3 +" gives "a3".
		if (op == "+" && (left is string || right is string))
		{
			return string.Concat(left, right);
		}
		if (op == "<" || op == ">" || op == "<=" || op == ">=")
		{
			double a = Convert.ToDouble(left, CultureInfo.InvariantCulture);
			double b = Convert.ToDouble(right, CultureInfo.InvariantCulture);
			switch (op)
			{
				case "<": return a < b;
				case ">": return a > b;
				case "<=": return a <= b;
				default: return a >= b;
			}
		}
		// The result keeps the widest operand type: double, then float, then long, then int.
		if (left is double || right is double)
		{
			return Arithmetic(op, Convert.ToDouble(left, CultureInfo.InvariantCulture), Convert.ToDouble(right, CultureInfo.InvariantCulture));
		}
		if (left is float || right is float)
		{
			return (float)Arithmetic(op, Convert.ToDouble(left, CultureInfo.InvariantCulture), Convert.ToDouble(right, CultureInfo.InvariantCulture));
		}
		// On the integer path, "7 2 /" divides as long to 3 and returns int 3. A zero divisor
		// throws DivideByZeroException, which EvaluateOrDefault turns into its default.
		long x = Convert.ToInt64(left, CultureInfo.InvariantCulture);
		long y = Convert.ToInt64(right, CultureInfo.InvariantCulture);
		long r;
		switch (op)
		{
			case "+": r = x + y; break;
			case "-": r = x - y; break;
			case "*": r = x * y; break;
			case "/": r = x / y; break;
			default: r = x % y; break;
		}
		if (left is long || right is long)
		{
			return r;
		}
		return (int)r;
	}

	private static double Arithmetic(string op, double a, double b)
	{
		switch (op)
		{
			case "+": return a + b;
			case "-": return a - b;
			case "*": return a * b;
			case "/": return a / b;
			default: return a % b;
		}
	}

	private static bool AreEqual(object left, object right)
	{
		if (left == null || right == null)
		{
			return left == right;
		}
		// Strings and bools compare by Equals, so the string "1" never equals int 1. Numbers
		// compare as doubles, so int 2 equals float 2.0.
		if (left is string || right is string || left is bool || right is bool)
		{
			return left.Equals(right);
		}
		return Convert.ToDouble(left, CultureInfo.InvariantCulture) == Convert.ToDouble(right, CultureInfo.InvariantCulture);
	}

	public override string ToString()
	{
		// EvaluateOrDefault puts this text in its failure warning.
		return rpnStream == null ? string.Empty : string.Join(" ", rpnStream);
	}
}
