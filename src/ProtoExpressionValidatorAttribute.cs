using System;

/// <summary>
/// Marks a record field for the content data validator.
/// </summary>
public class ProtoExpressionValidatorAttribute : Attribute
{
}
