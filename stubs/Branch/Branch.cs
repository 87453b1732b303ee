// Stands in for the Branch deep-link SDK: a session starts with no link opened (an empty object and
// link), and sharing a link is not available (the share answers an error).
using System;
using System.Collections.Generic;

public class BranchUniversalObject
{
	public string canonicalIdentifier;
	public string title;
	public string contentDescription;
	public string imageUrl;
	public Dictionary<string, string> metadata = new Dictionary<string, string>();
}

public class BranchLinkProperties
{
	public string feature;
	public string channel;
	public string stage;
	public Dictionary<string, string> controlParams = new Dictionary<string, string>();
}

public static class Branch
{
	static string identity;

	public static void setIdentity(string userId)
	{
		identity = userId;
	}

	public static void setDebug()
	{
	}

	public static void initSession(Action<BranchUniversalObject, BranchLinkProperties, string> callback)
	{
		callback(new BranchUniversalObject(), new BranchLinkProperties(), null);
	}

	public static void shareLink(BranchUniversalObject universalObject, BranchLinkProperties linkProperties, string message,
		Action<Dictionary<string, object>, string> callback)
	{
		callback(null, "sharing is not available");
	}
}
