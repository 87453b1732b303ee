using System;
using System.IO;
using System.Text;
using Ionic.Zlib;
using Legacy.Wellezo.Zdk.ZMiniJSON;
using UnityEngine;

/// <summary>
/// A blob file in the app's persistent data folder, stored zlib-compressed. With a backup, each
/// write first keeps the previous file as "&lt;name&gt;.bak", which Restore puts back when the
/// file has gone bad.
/// </summary>
public class SVBlobIO : ISVLocalBlobStorageImmediate
{
	private readonly string path;
	private readonly string backupPath;
	private readonly bool keepBackup;
	private bool loaded;

	public string Contents { get; set; }
	public byte[] CompressedContents { get; set; }

	public event Action<string, string> OnLocalBackupRestored;

	public SVBlobIO(string fileName, bool keepBackup)
	{
		path = Path.Combine(Application.persistentDataPath, fileName);
		backupPath = path + ".bak";
		this.keepBackup = keepBackup;
	}

	/// <summary>True when no blob has ever been written.</summary>
	public bool IsNew()
	{
		return !File.Exists(path) && !(keepBackup && File.Exists(backupPath));
	}

	/// <summary>True when the file exists and reads back as a blob: it decompresses whole into JSON
	/// (a write cut short leaves a file that does not).</summary>
	public bool IsValid()
	{
		return Decode(path) != null;
	}

	/// <summary>Puts the backup back in place of a bad file; false when there is no good backup.</summary>
	public bool Restore()
	{
		if (!keepBackup || Decode(backupPath) == null)
		{
			return false;
		}
		File.Copy(backupPath, path, true);
		loaded = false;
		ReadContentsFromLocalStorageImmediate(true);
		if (OnLocalBackupRestored != null)
		{
			OnLocalBackupRestored(SVGameManager.PlayerIDString, backupPath);
		}
		return true;
	}

	/// <summary>Reads the file, unless it was read already and forceReadEvenIfExists is false.</summary>
	public void ReadContentsFromLocalStorageImmediate(bool forceReadEvenIfExists = false)
	{
		if (loaded && !forceReadEvenIfExists)
		{
			return;
		}
		if (!File.Exists(path))
		{
			Contents = null;
			CompressedContents = null;
		}
		else
		{
			CompressedContents = File.ReadAllBytes(path);
			Contents = Encoding.UTF8.GetString(ZlibStream.UncompressBuffer(CompressedContents));
		}
		loaded = true;
	}

	/// <summary>
	/// Writes the blob: the compressed bytes when set (Contents is then refreshed from them),
	/// else Contents compressed.
	/// </summary>
	public void WriteContentsToLocalStorageImmediate()
	{
		if (CompressedContents != null)
		{
			Contents = Encoding.UTF8.GetString(ZlibStream.UncompressBuffer(CompressedContents));
		}
		else
		{
			CompressedContents = ZlibStream.CompressBuffer(Encoding.UTF8.GetBytes(Contents ?? string.Empty));
		}
		string directory = Path.GetDirectoryName(path);
		if (!string.IsNullOrEmpty(directory))
		{
			Directory.CreateDirectory(directory);
		}
		if (keepBackup && IsValid())
		{
			File.Copy(path, backupPath, true);
		}
		string temporary = path + ".tmp";
		File.WriteAllBytes(temporary, CompressedContents);
		File.Copy(temporary, path, true);
		File.Delete(temporary);
		loaded = true;
	}

	public void DeleteBlobFromLocalStorage()
	{
		if (File.Exists(path))
		{
			File.Delete(path);
		}
		if (File.Exists(backupPath))
		{
			File.Delete(backupPath);
		}
		Contents = null;
		CompressedContents = null;
		loaded = false;
	}

	private static string Decode(string filePath)
	{
		if (!File.Exists(filePath))
		{
			return null;
		}
		try
		{
			string contents = Encoding.UTF8.GetString(ZlibStream.UncompressBuffer(File.ReadAllBytes(filePath)));
			return Json.Deserialize(contents) != null ? contents : null;
		}
		catch (Exception)
		{
			return null;
		}
	}
}
