/// <summary>
/// A function that expressions call by name (see ProtoExpression.RegisterFunction); args are the
/// evaluated arguments in call order.
/// </summary>
public delegate object ProtoExpressionFunction(ProtoExpressionEvalContext evalContext, object[] args);
