/*
 * Field attribute whose Eval passes only when the value, unboxed as int, is zero or more.
 */
using System;

[AttributeUsage(AttributeTargets.Field, Inherited = false, AllowMultiple = true)]
public class ProtoValidateNonNegativeInt32 : ProtoValidate
{
    public ProtoValidateNonNegativeInt32()
    {
    }

    public override bool Eval(object o)
    {
        return (int)o >= 0;
    }
}
