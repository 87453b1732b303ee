using System.Collections.Generic;
using System.Reflection;

/// <summary>
/// The assemblies that hold the game's scripts, for scans over its types.
/// </summary>
public static class UnityScriptHelper
{
	public static IEnumerable<Assembly> Assemblies
	{
		get { return new Assembly[] { typeof(UnityScriptHelper).Assembly }; }
	}
}
