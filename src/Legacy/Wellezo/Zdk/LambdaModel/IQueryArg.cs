namespace Legacy.Wellezo.Zdk.LambdaModel
{
    /// <summary>
    /// One argument of a lambda service address, written as query text ("key=value").
    /// </summary>
    public interface IQueryArg
    {
        string GetQuery();
    }
}
