/*
 * Delegate type for a callback given a guilds result and a list of alliances.
 */
using System.Collections.Generic;

public delegate void GetAllianceListCallback(Legacy.Wellezo.Zdk.GuildsV2.CallbackArgs result, List<AllianceInfo> alliances);
