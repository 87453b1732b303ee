using UnityEngine;
using System.Collections.Generic;

public static class OrderboardHelpers
{
	public static int GetRandomWeightedIndexFromArray(int[] array, int total = -1)
	{		
		// A total of zero or less means the weights are summed here. A passed-in total should
		// equal that sum, or the pick is skewed.
		if (total <= 0)
		{
			total = 0;
			for (int i = 0; i < array.Length; i++)
			{
				total += array[i]; // Sum of weights.
			}
		}
		
		int rand = UnityEngine.Random.Range(0, total);
		int sum = rand;
		// The last index is never tested in the loop below. It takes whatever the earlier weights
		// do not cover. For example, with weights {2,3,5}, roll 0–1 gives 0, 2–4 gives 1, and 5–9
		// gives 2.
		int index = array.Length - 1; // Default to last index.
		
		for (int i = 0; i < array.Length - 1; i++)
		{
			// Zero and negative weights are skipped, so those indices are never chosen, except for
			// the last index.
			if (array[i] > 0)
			{
				sum -= array[i];
				if (sum < 0)
				{
					index = i;
					break;
				}
			}
		}
		
		return index;
	}
	
	public static ProtoExpression ConvertToProtoExpression(string[] stream)
	{
		return new ProtoExpression() { rpnStream = stream };
	}
	
	static T car<T>(T[] arr)
	{
		return arr[0];
	}

	static T[] cdr<T>(T[] arr)
	{
		List<T> newList = new List<T>(arr);
		newList.RemoveAt(0);
		return newList.ToArray();
	}

	private static string[] RpnLessLevelCheck(int level)
	{
		return RpnOperator("<", RpnFunc("getLevel"), Rpn(level));
	}

	private static string[] RpnAtLeastLevelCheck(int level)
	{
		return RpnOperator(">=", RpnFunc("getLevel"), Rpn(level));
	}
	
	/// <summary>
	/// Builds nested ifs: below levels[0] gives options[0], else below levels[1] gives options[1],
	/// and so on, with the default at the end. Levels should be ascending, and options needs at
	/// least as many entries as levels.
	/// </summary>
	private static string[] CreateLevelRpn(int[] levels, object[] options, object defaultOption)
	{		
		string[] check = RpnLessLevelCheck(car<int>(levels));
		
		// If the depths of the expression has reached the end, add the default option branch here
		if (levels.Length == 1)
		{
			return RpnIf(check,					// if logic
							Rpn(car<object>(options)),	// contents
							Rpn(defaultOption)); 			// default contents
		}
		
		return RpnIf(check, 					// if logic
						Rpn(car<object>(options)), 	// contents
						CreateLevelRpn(cdr<int>(levels), cdr<object>(options), defaultOption)); // nested if else
	}
	
	private static string[] CreateNumOrderRpn(string orderboard, string schema, int[] nums, object[] options, object defaultOption)
	{
		string[] check = RpnOperator("<", RpnFunc("NumCurrentOrdersFromSchema", Rpn(orderboard), Rpn(schema)), Rpn(car<int>(nums)));
		
		// If the depths of the expression has reached the end, add the default option branch here
		if (nums.Length == 1)
			return RpnIf(check,
							Rpn(car<object>(options)),
							Rpn(defaultOption));
		

		return RpnIf(check, 
						Rpn(car<object>(options)), 
						CreateNumOrderRpn(orderboard, schema, cdr<int>(nums), cdr<object>(options), defaultOption));
	}

	private static string[] Rpn(object s)
	{		
		string[] output;
		if (s is string)
		{
			// A leading quote marks a string literal in the stream.
			output = new string[] { "'" + s.ToString() };
		}
		else if (s is int && (int)s < 0)
		{
			// Negative ints are written as 0 minus their absolute value. For example, -3 becomes
			// "0","3","-".
			output = new string[] { "0", (((int) s) * -1).ToString(), "-" };
		}
		else
		{			
			output = new string[] { s.ToString() };
		}
		
		return output;
	}
	
	private static string[] RpnIf(string[] check, string[] ifTrue, string[] ifFalse)
	{
		return RpnFunc("if", check, ifTrue, ifFalse);
	}

	private static string[] RpnFunc(string funcName, params string[][] funcParams)
	{
		// Combine all rpnStreams together.
		List<string> output = new List<string>();
		for (int i = 0; i < funcParams.Length; i++)
		{
			output.AddRange(funcParams[i]);
		}
		
		// Now add go on to the funcName
		output.Add(funcParams.Length.ToString());
		output.Add(funcName);
		output.Add("()");
		
		return output.ToArray();
	}
	
	private static string[] RpnOperator(string operatorName, params string[][] operatorParams)
	{
		// Combine all rpnStreams together.
		List<string> output = new List<string>();
		for (int i = 0; i < operatorParams.Length; i++)
		{
			output.AddRange(operatorParams[i]);
		}
		
		// No need for param count for operators in SVEval.
		
		// Now add go on to the funcName
		output.Add(operatorName);
		
		return output.ToArray();
	}
}
