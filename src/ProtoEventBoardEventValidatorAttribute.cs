using System;

/// <summary>
/// Marks a record class for the content data validator that checks it as a whole.
/// </summary>
public class ProtoEventBoardEventValidatorAttribute : Attribute
{
}
