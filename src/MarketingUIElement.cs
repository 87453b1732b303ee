using System;
using System.Collections.Generic;

/// <summary>
/// Marketing elements (banners, badges) compete for a place: of the elements that ask for the same
/// place id, only the one with the highest priority is shown. isAvailable is the expression
/// function an element asks with.
/// </summary>
public static class MarketingUIElement
{
	private static readonly Dictionary<string, KeyValuePair<string, int>> _claims = new Dictionary<string, KeyValuePair<string, int>>();

	/// <summary>Arguments: place id, the element's unique id, its priority. True while it holds the place.</summary>
	public static object isAvailable(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("isMarketingUIElementAvailable", args, new string[] { "id", "uniqueId", "priority" });
		string placeId = (string)args[0];
		string uniqueId = (string)args[1];
		int priority = Convert.ToInt32(args[2]);
		KeyValuePair<string, int> holder;
		if (!_claims.TryGetValue(placeId, out holder) || holder.Key == uniqueId || priority > holder.Value)
		{
			_claims[placeId] = new KeyValuePair<string, int>(uniqueId, priority);
			return true;
		}
		return false;
	}
}
