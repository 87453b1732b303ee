namespace Legacy.Wellezo.Zdk.LambdaModel
{
    /// <summary>
    /// Error codes that a lambda response carries in its error data.
    /// </summary>
    public enum LambdaErrorCode
    {
        None,
        CRUISESHIPS_NOT_FINALIZED,
        CRUISESHIPS_CREATE_ORDERS_TOO_MANY
    }
}
