using System;
using System.Globalization;
using System.IO;
using UnityEngine;

/// <summary>
/// The game's bridge to the device: locale, device names, bundle version, web views and file links.
/// </summary>
public static class SVPlugin
{
	/// <summary>The device locale, such as "sv-SE".</summary>
	public static string GetDefaultLocale()
	{
		return CultureInfo.CurrentUICulture.Name;
	}

	public static string GetModel()
	{
		return SystemInfo.deviceModel;
	}

	/// <summary>The maker's name: the first word of the device model.</summary>
	public static string GetManufacturer()
	{
		string model = GetModel() ?? string.Empty;
		int space = model.IndexOf(' ');
		return space < 0 ? model : model.Substring(0, space);
	}

	public static string GetBundleVersion()
	{
		return Application.version;
	}

	/// <summary>The advertising id; a device without one (or with ad tracking limited) reports zeros.</summary>
	public static string GetIDFA()
	{
		return Guid.Empty.ToString();
	}

	public static void OpenWebView(string url)
	{
		Application.OpenURL(url);
	}

	/// <summary>Makes linkPath a symbolic link to targetPath, replacing any file there.</summary>
	public static void MakeSymLink(string linkPath, string targetPath)
	{
		if (File.Exists(linkPath))
		{
			File.Delete(linkPath);
		}
		File.CreateSymbolicLink(linkPath, targetPath);
	}
}
