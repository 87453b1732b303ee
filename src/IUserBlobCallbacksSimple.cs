using System.Collections.Generic;

/// <summary>
/// Something whose state is kept in the player's saved blob: it gives its members to save and
/// gets them back when the blob is loaded; on a fresh game, where nothing is saved for it, it is not called.
/// </summary>
public interface IUserBlobCallbacksSimple
{
	BlobSaveDictionary GetBlobDataToSave();
	void RestoreFromBlobData(Dictionary<string, object> membersAndValues);
}
