/// <summary>
/// Ends a feature's run for the player: shows the feature's clean-up dialog, which tells what
/// happens to what is left of it.
/// </summary>
public static class CleanUpManager
{
	public static void InitiateCleanUp(string cleanupDialog, string inventoryKey = null)
	{
		if (string.IsNullOrEmpty(cleanupDialog) || SVUIManager.Instance == null)
		{
			return;
		}
		SVUIManager.Instance.OpenDialogByName(cleanupDialog);
	}
}
