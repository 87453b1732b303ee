using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class UriExtensions
{
	public static Dictionary<string, string> DecodeQueryParameters(this Uri uri)
	{
		Dictionary<string, string> dict = new Dictionary<string, string>();

		if (uri.Query.Length == 0)
		{
			return dict;
		}

		// Splits on ':' as well as '&', so "a=1:b=2" gives two parameters.
		string[] args = uri.Query.TrimStart(new char[] { '?' }).Split(queryArgDelimiters,
			StringSplitOptions.RemoveEmptyEntries);

		foreach (string arg in args)
		{
			// Empty pieces are dropped, so "a==b" parses as a=b, and a repeated key keeps its last
			// value.
			string[] kv = arg.Split(queryKvpDelimiter, StringSplitOptions.RemoveEmptyEntries);
			if (kv.Length > 2)
			{
				// the value for this key contains = delimeter(s)
				dict[WWW.UnEscapeURL(kv[0])] = WWW.UnEscapeURL(string.Join("=", kv, 1, kv.Length - 1));
			}
			else if (kv.Length == 2)
			{
				dict[WWW.UnEscapeURL(kv[0])] = WWW.UnEscapeURL(kv[1]);
			}
			else if (kv.Length == 1)
			{
				dict[WWW.UnEscapeURL(kv[0])] = string.Empty;
			}
		}

		return dict;
	}

	static char[] queryArgDelimiters = new char[] { '&', ':' };
	static char[] queryKvpDelimiter = new char[] { '=' };
}
