using Legacy.Wellezo.Zdk;

public class AllianceProgrammaticResultArgs : GuildsV2.CallbackArgs
{
    public AllianceProgrammaticResultArgs(GuildsV2.Result result, GuildsModelV2.ResultCode code) : base(null)
    {
        this.Result = result;
        this.ResponseCodeAsEnum = code;
    }
}
