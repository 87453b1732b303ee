using System;

/// <summary>
/// A blob kept in local storage, read and written at once: its text (Contents) and the same
/// compressed (CompressedContents), with a backup to fall back on when the file goes bad.
/// </summary>
public interface ISVLocalBlobStorageImmediate
{
	string Contents { get; set; }
	byte[] CompressedContents { get; set; }

	/// <summary>playerID, restored file name.</summary>
	event Action<string, string> OnLocalBackupRestored;

	bool IsNew();
	bool IsValid();
	bool Restore();
	void ReadContentsFromLocalStorageImmediate(bool forceReadEvenIfExists = false);
	void WriteContentsToLocalStorageImmediate();
	void DeleteBlobFromLocalStorage();
}
