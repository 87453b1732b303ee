/// <summary>
/// A callback that receives the CallbackArgs outcome of one call.
/// </summary>
public delegate void AllianceResultCallback(Legacy.Wellezo.Zdk.GuildsV2.CallbackArgs result);
