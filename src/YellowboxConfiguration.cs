/*
 * Holds one banner's title, body, button, Eos and url strings read from a dictionary, each falling
 * back to empty; GameNewsConfiguration sets Id afterwards.
 */
using System.Collections.Generic;
public class YellowboxConfiguration
{
	public string Id;
	public string Title;
	public string Body;
	public string Button;
	public string Eos;
	public string ExternalUrl;

	public YellowboxConfiguration(Dictionary<string, object> data)
	{
		this.Title = WellezoUtil.GetOrDefault(data, "title", string.Empty);
		this.Body = WellezoUtil.GetOrDefault(data, "body", string.Empty);
		this.Button = WellezoUtil.GetOrDefault(data, "button", string.Empty);
		this.Eos = WellezoUtil.GetOrDefault(data, "eos", string.Empty);
		this.ExternalUrl = WellezoUtil.GetOrDefault(data, "url", string.Empty);
	}
}
