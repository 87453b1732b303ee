// Stands in for the maker's cloud storage service: an in-memory store of blobs per player and blob
// type, which the game's client (MobileStorageManager) reads and writes. A blob is saved only when
// the saver's CAS (the tag of the version it last read) is the stored one's, so two devices cannot
// overwrite each other unseen; every write gives the blob a new CAS. An append blob is written only
// at its end, by its player or by others (a friend's like or message), and read whole like any
// blob. Store keeps a blob as another device of the player (or a friend's device) uploads it, so a
// caller or a test can set up a save made elsewhere.
using System;
using System.Collections.Generic;

namespace Wellezo.Zdk.Services.Common
{
	public static class Storage
	{
		sealed class Blob
		{
			public string Content;
			public string Cas;
		}

		static readonly Dictionary<string, Blob> blobs = new Dictionary<string, Blob>();

		static string Key(string blobType, string playerId)
		{
			return playerId + "/" + blobType;
		}

		static string NewCas()
		{
			return Guid.NewGuid().ToString("N");
		}

		// The player's blob of the type, with its CAS; null (and an empty CAS) where there is none.
		public static string Get(string blobType, string playerId, out string cas)
		{
			Blob blob;
			if (!blobs.TryGetValue(Key(blobType, playerId), out blob))
			{
				cas = string.Empty;
				return null;
			}
			cas = blob.Cas;
			return blob.Content;
		}

		// Saves the content when cas is the stored blob's (empty where there is none) and gives the
		// new CAS back in cas; false, saving nothing, when the blob was written since.
		public static bool Save(string blobType, string content, string playerId, ref string cas)
		{
			string key = Key(blobType, playerId);
			Blob blob;
			string stored = blobs.TryGetValue(key, out blob) ? blob.Cas : string.Empty;
			if (stored != (cas ?? string.Empty))
			{
				return false;
			}
			cas = NewCas();
			blobs[key] = new Blob { Content = content, Cas = cas };
			return true;
		}

		// Keeps the content (as the game uploads it: a saved game compressed, in base64) as the
		// player's blob, uploaded from another device.
		public static void Store(string blobType, string content, string playerId)
		{
			blobs[Key(blobType, playerId)] = new Blob { Content = content, Cas = NewCas() };
		}

		// Adds the lines to the end of the player's append blob.
		public static void Append(string blobType, string lines, string playerId)
		{
			string cas;
			string content = Get(blobType, playerId, out cas);
			Store(blobType, (content ?? string.Empty) + lines, playerId);
		}
	}
}
