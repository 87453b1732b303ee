using System;

/// <summary>
/// Marks a record type for which no override setter is generated.
/// </summary>
public class ProtoSkipOverrideCodeGenAttribute : Attribute
{
}
