// Stands in for the content server that the game's downloadable content comes from (the host that
// SVAssetManager.GetDlcURIs names): it serves the files of one folder of this machine, which the host
// names (Folder), by their file name: the manifest and the files it lists (content databases and
// locales as they are, asset bundles zlib-compressed as the build uploads them). What the folder
// holds when a request comes is what it gets, so content put there or changed there while the game
// runs is served from then on. A file the folder lacks, or any file while no folder is set, answers
// 404. HTTP.Request and the engine's WWW send it the requests for its host.
using System;
using System.IO;

namespace HTTP
{
	public static class ContentServer
	{
		public const string Host = "dlc-assets.example";

		// The folder served; null serves nothing.
		public static string Folder;

		// Whether the address is this server's.
		public static bool Serves(Uri uri)
		{
			return uri.IsAbsoluteUri && string.Equals(uri.Host, Host, StringComparison.OrdinalIgnoreCase);
		}

		// The file that the address names (its path's last part, with no query), or null with status 404.
		public static byte[] Get(Uri uri, out int status)
		{
			string name = Path.GetFileName(uri.AbsolutePath);
			string file = string.IsNullOrEmpty(Folder) || string.IsNullOrEmpty(name) ? null : Path.Combine(Folder, name);
			if (file == null || !File.Exists(file))
			{
				status = 404;
				return null;
			}
			status = 200;
			return File.ReadAllBytes(file);
		}
	}
}
