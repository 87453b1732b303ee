using System;
using System.Collections.Generic;
using UnityEngine;

#if !((UNITY_WINRT || UNITY_METRO) && UNITY_4_6)
[Serializable]
#endif
public class BindableVariable
{
	public string varString;				// string name of the variable
	public string property;					// the property that this variable provides the value for
	public int index = -1;
}

#if !((UNITY_WINRT || UNITY_METRO) && UNITY_4_6)
[Serializable]
#endif
public class BindableExpression
{
	// variables
	[SerializeField]
	public string expressionString;			// the original string, if needed
	[SerializeField]
	public string[] rpnstream;					// the list of operators and operands in rpn format
	[SerializeField]
	public BindableVariable[] variables;

	private ProtoExpressionEvalContext _evalContext;
	public ProtoExpressionEvalContext evalContext
	{
		get
		{
			if (_evalContext == null)
			{
				_evalContext = new ProtoExpressionEvalContext();
				_evalContext.Variables = new Dictionary<string, object>();
			}
			return _evalContext;
		}
	}

	private ProtoExpression _protoExp;
	public ProtoExpression protoExp
	{
		get
		{
			if (_protoExp == null)
			{
				_protoExp = new ProtoExpression();
				_protoExp.rpnStream = rpnstream;
			}
			return _protoExp;
		}
	}
}
