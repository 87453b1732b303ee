namespace Legacy.Wellezo.Zdk
{
	/// <summary>
	/// A model filled from parsed JSON (dictionaries, lists and plain values); false where the value
	/// does not fit the model.
	/// </summary>
	public interface ILoadJson
	{
		bool LoadJson(object json);
	}
}
