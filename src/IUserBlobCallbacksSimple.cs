using System.Collections.Generic;

/// <summary>
/// Something whose state is kept in the player's saved blob: it gives its members to save and
/// gets them back when the blob is loaded (an empty set on a fresh game).
/// </summary>
public interface IUserBlobCallbacksSimple
{
	BlobSaveDictionary GetBlobDataToSave();
	void RestoreFromBlobData(Dictionary<string, object> membersAndValues);
}
