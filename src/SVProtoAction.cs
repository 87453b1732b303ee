/*
 * SVProtoAction is a protobuf-serialized action record: a type name, a non-blocking flag, an
 * expression and up to seven string parameters. SVProtoActionController is the base for runtime
 * actions built from one record; it keeps started and complete flags and parses parameters, and by
 * default it finishes only when forced or after about one second of updates in auto mode.
 * Subclasses override Start, Update, IsComplete, ForceComplete and Restart, and need a constructor
 * taking SVProtoAction so CreateActionController can build them.
 */
using ProtoBuf;

[ProtoActionValidator]
[ProtoContract]
public class SVProtoAction
{
	/// <summary>
	/// Must equal a controller class's simple name for CreateActionController to build it.
	/// </summary>
	[ProtoMember(1, IsRequired = false)] public string actionType;
	[ProtoMember(2, IsRequired = false)] public bool nonBlocking;
	[ProtoMember(3, IsRequired = false)] public ProtoExpression expression;
	[ProtoMember(4, IsRequired = false)] public string param1;
	[ProtoMember(5, IsRequired = false)] public string param2;
	[ProtoMember(6, IsRequired = false)] public string param3;
	[ProtoMember(7, IsRequired = false)] public string param4;
	[ProtoMember(8, IsRequired = false)] public string param5;
	[ProtoMember(9, IsRequired = false)] public string param6;
	[ProtoMember(10, IsRequired = false)] public string param7;
}

public class SVProtoActionController
{
	//-----------------------
	
	protected bool  _hasStarted;
	protected bool  _isComplete;


	protected SVActionSequence _sequence;
	
	public bool nonBlocking;
	
	//-----------------------
	
	public SVProtoActionController(SVProtoAction data)
	{
		// Copied here; Blocking reads and writes this field, not Data.
		nonBlocking = data.nonBlocking;
		Data = data;
	}

	//-----------------------
	
	
	//-----------------------
	[System.Diagnostics.Conditional("DIAG")]
	protected static void Diag(string formatStr, params object[] args)
	{
	}
	
	//-----------------------

	public SVProtoAction Data
	{
		get; 
		private set;
	}

	protected float GetFloat(string input)
	{
		float result;
		bool hasParsed = WellezoConvert.TryParseFlexible (input, out result);
		// Any failed parse gives 0.
		if (hasParsed)
		{
			return result;
		}
		return 0.0f;
	}
	
	//-----------------------
	
	protected int GetInt(string input)
	{
		int result;
		// Null, empty or non-integer text gives 0.
		if (int.TryParse(input, out result))
		{
			return result;
		}
		
		return 0;
	}
		
	//-----------------------
	
	protected bool GetBool(string input)
	{
		// Only the exact text "1" is true; "true" or "01" are false.
		return input == "1";
	}

	//-----------------------
	
	public bool Blocking
	{
		get { return !nonBlocking; }
		set { nonBlocking = !value; }
	}
	
	//-----------------------
	
	public bool HasStarted
	{
		get { return _hasStarted; }
		set { _hasStarted = value; }
	}
	
	//-----------------------
	
	public virtual bool IsComplete() { return _isComplete; }
	
	public SVActionSequence Sequence {
		get { return _sequence; }
		set { _sequence = value;}
	}
	
	public virtual void Start()
	{
		// StartNextActions also sets HasStarted after calling this, so overrides need not.
		_hasStarted = true;
	}
	/// <summary>
	/// Decreases only while auto mode is on; at 0 or below the action is forced complete, about 60
	/// updates at 60 frames per second.
	/// </summary>
	private float _autoPlayCountDown = 1f;

	public virtual void Update()
	{
		if (SVActionManager.IsAutoMode)
		{
			_autoPlayCountDown -= UnityEngine.Time.deltaTime;
			if (_autoPlayCountDown <= 0)
				ForceComplete();
		}
	}
	
	public virtual void ForceComplete()
	{
		_isComplete = true;
	}

	public virtual void Restart()
	{
		_isComplete = false;
		_hasStarted = false;
	}

	//-----------------------
	
	public virtual void Validate(IActionValidator validator)
	{
		
	}

}
