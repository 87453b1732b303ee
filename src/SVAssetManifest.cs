using System;
using System.Collections.Generic;
using System.IO;
using LitJson;

/// <summary>
/// The list of content files a build or a download holds: the proto databases, the locales and
/// the asset bundles (a bundle name with its variant files), with the build time and the app
/// version the content needs. Stored as JSON:
/// {"BuildTime":0,"AppVersionRequiredByDLC":1,"MustDownloadImmediately":false,
///  "ProtoDBs":["..."],"Locales":["..."],"AssetBundles":{"bundle":["file", ...]}}
/// </summary>
public class SVAssetManifest
{
	private const string kBuildTime = "BuildTime";
	private const string kAppVersion = "AppVersionRequiredByDLC";
	private const string kMustDownload = "MustDownloadImmediately";
	private const string kProtoDBs = "ProtoDBs";
	private const string kLocales = "Locales";
	private const string kAssetBundles = "AssetBundles";

	public long BuildTime;
	public long AppVersionRequiredByDLC;
	public bool MustDownloadImmediately;
	public List<string> LoadableProtoDBs = new List<string>();
	public List<string> LoadableLocales = new List<string>();
	public Dictionary<string, List<string>> LoadableAssetBundles = new Dictionary<string, List<string>>();

	/// <summary>Every file the manifest names.</summary>
	public List<string> AllLoadableFiles
	{
		get
		{
			List<string> files = new List<string>(LoadableProtoDBs);
			files.AddRange(LoadableLocales);
			foreach (List<string> variants in LoadableAssetBundles.Values)
			{
				files.AddRange(variants);
			}
			return files;
		}
	}

	/// <summary>Every file name in lower case, for lookups that ignore case.</summary>
	public List<string> AllFilesWithoutHashes
	{
		get
		{
			List<string> files = AllLoadableFiles;
			for (int i = 0; i < files.Count; i++)
			{
				files[i] = files[i].ToLowerInvariant();
			}
			return files;
		}
	}

	/// <summary>The manifest in the text, or null when the text is empty or not a manifest.</summary>
	public static SVAssetManifest ParseOrNull(string text)
	{
		if (string.IsNullOrEmpty(text))
		{
			return null;
		}
		try
		{
			JsonData data = JsonMapper.ToObject(text);
			if (!data.IsObject)
			{
				return null;
			}
			SVAssetManifest manifest = new SVAssetManifest();
			if (data.ContainsKey(kBuildTime)) manifest.BuildTime = ToLong(data[kBuildTime]);
			if (data.ContainsKey(kAppVersion)) manifest.AppVersionRequiredByDLC = ToLong(data[kAppVersion]);
			if (data.ContainsKey(kMustDownload)) manifest.MustDownloadImmediately = (bool)data[kMustDownload];
			if (data.ContainsKey(kProtoDBs)) manifest.LoadableProtoDBs = ToList(data[kProtoDBs]);
			if (data.ContainsKey(kLocales)) manifest.LoadableLocales = ToList(data[kLocales]);
			if (data.ContainsKey(kAssetBundles))
			{
				JsonData bundles = data[kAssetBundles];
				foreach (string bundleName in bundles.Keys)
				{
					manifest.LoadableAssetBundles[bundleName] = ToList(bundles[bundleName]);
				}
			}
			return manifest;
		}
		catch (Exception)
		{
			return null;
		}
	}

	/// <summary>
	/// Lays the manifests over each other in order, skipping nulls: a later manifest's file lists
	/// and bundles replace the earlier ones, and the newest build time and highest app version win.
	/// Null when all are null.
	/// </summary>
	public static SVAssetManifest Merge(params SVAssetManifest[] manifests)
	{
		SVAssetManifest merged = null;
		foreach (SVAssetManifest manifest in manifests)
		{
			if (manifest == null)
			{
				continue;
			}
			if (merged == null)
			{
				merged = new SVAssetManifest();
			}
			merged.BuildTime = Math.Max(merged.BuildTime, manifest.BuildTime);
			merged.AppVersionRequiredByDLC = Math.Max(merged.AppVersionRequiredByDLC, manifest.AppVersionRequiredByDLC);
			merged.MustDownloadImmediately = manifest.MustDownloadImmediately;
			if (manifest.LoadableProtoDBs.Count > 0)
			{
				merged.LoadableProtoDBs = new List<string>(manifest.LoadableProtoDBs);
			}
			if (manifest.LoadableLocales.Count > 0)
			{
				merged.LoadableLocales = new List<string>(manifest.LoadableLocales);
			}
			foreach (KeyValuePair<string, List<string>> bundle in manifest.LoadableAssetBundles)
			{
				merged.LoadableAssetBundles[bundle.Key] = new List<string>(bundle.Value);
			}
		}
		return merged;
	}

	public void SaveToFile(string path)
	{
		JsonData data = new JsonData();
		data[kBuildTime] = BuildTime;
		data[kAppVersion] = AppVersionRequiredByDLC;
		data[kMustDownload] = MustDownloadImmediately;
		data[kProtoDBs] = ToJson(LoadableProtoDBs);
		data[kLocales] = ToJson(LoadableLocales);
		JsonData bundles = new JsonData();
		bundles.SetJsonType(JsonType.Object);
		foreach (KeyValuePair<string, List<string>> bundle in LoadableAssetBundles)
		{
			bundles[bundle.Key] = ToJson(bundle.Value);
		}
		data[kAssetBundles] = bundles;

		string directory = Path.GetDirectoryName(path);
		if (!string.IsNullOrEmpty(directory))
		{
			Directory.CreateDirectory(directory);
		}
		File.WriteAllText(path, data.ToJson());
	}

	private static long ToLong(JsonData value)
	{
		if (value.IsLong) return (long)value;
		if (value.IsInt) return (int)value;
		if (value.IsDouble) return (long)(double)value;
		return long.Parse((string)value);
	}

	private static List<string> ToList(JsonData array)
	{
		List<string> list = new List<string>();
		for (int i = 0; i < array.Count; i++)
		{
			list.Add((string)array[i]);
		}
		return list;
	}

	private static JsonData ToJson(List<string> list)
	{
		JsonData array = new JsonData();
		array.SetJsonType(JsonType.Array);
		foreach (string item in list)
		{
			array.Add(item);
		}
		return array;
	}
}
