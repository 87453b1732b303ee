/*
 * Builds a GuildsV2 callback result in code from a given result and response code, passing null to
 * the base constructor.
 */
using Legacy.Wellezo.Zdk;
using GuildsV2 = Legacy.Wellezo.Zdk.GuildsV2;
using GuildsModelV2 = Legacy.Wellezo.Zdk.GuildsModelV2;

public class AllianceProgrammaticResultArgs : GuildsV2.CallbackArgs
{
    public AllianceProgrammaticResultArgs(GuildsV2.Result result, GuildsModelV2.ResultCode code) : base(null)
    {
        this.Result = result;
        this.ResponseCodeAsEnum = code;
    }
}
