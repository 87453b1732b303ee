using System.Collections.Generic;

/// <summary>
/// What a fast-finish prompt shows and charges: the currency (the premium currency unless set) and
/// cost (0 keeps the computed cost), the body text key with its replacements, and the title options.
/// </summary>
public class FastFinishParams
{
	public string FinishCurrency = GameProtoDatabase.GetHardCostCurrencyName();
	public int FinishCostOverride;
	public string BodyTextLocKey;
	public Dictionary<string, object> BodyTextReplacements;
	public string PicURL;
	public string ItemDescription;
	public bool IsTitleBoosted;
	public string TitleKeyOverride;
}
