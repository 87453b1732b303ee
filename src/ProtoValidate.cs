using System;

/// <summary>
/// Base of the field checks that the data validator runs: Eval gets the field's value and says
/// whether it is valid.
/// </summary>
public abstract class ProtoValidate : Attribute
{
	public abstract bool Eval(object o);
}
