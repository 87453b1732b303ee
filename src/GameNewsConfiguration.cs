/*
 * Reads a news configuration from a parsed dictionary, defaulting version to -1 and id to empty,
 * and turns each "banners" entry into a YellowboxConfiguration.
 */
using System.Collections.Generic;
public class GameNewsConfiguration
{
	public int Version;
	public string Id;
	public List<YellowboxConfiguration> YellowBoxConfigs = new List<YellowboxConfiguration>();

	public GameNewsConfiguration(Dictionary<string, object> data)
	{
		this.Version = WellezoUtil.GetOrDefault(data, "version", -1);
		this.Id = WellezoUtil.GetOrDefault(data, "id", string.Empty);
		Dictionary<string, object> dictionary = WellezoUtil.GetDictionary(data, "banners");
		if (dictionary != null)
		{
			foreach (KeyValuePair<string, object> keyValuePair in dictionary)
			{
				// The banner key becomes its Id; a value that is not a dictionary reaches the
				// constructor as null.
				YellowboxConfiguration yellowboxConfiguration = new YellowboxConfiguration(dictionary[keyValuePair.Key] as Dictionary<string, object>);
				yellowboxConfiguration.Id = keyValuePair.Key;
				this.YellowBoxConfigs.Add(yellowboxConfiguration);
			}
		}
	}
}
