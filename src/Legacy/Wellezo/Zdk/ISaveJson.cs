using System.Collections.Generic;

namespace Legacy.Wellezo.Zdk
{
	/// <summary>
	/// A model written out as a JSON dictionary that its LoadJson reads back.
	/// </summary>
	public interface ISaveJson
	{
		Dictionary<string, object> SaveJson();
	}
}
