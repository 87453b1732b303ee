/*
 * Opens the ElbowGrease custom MOTD card, and opens the configured dialog prefab only when that
 * returns no object.
 */
using UnityEngine;

public class ButtonOpenElbowGrease : SVButtonOpenDialog
{
	protected override void OpenDialog()
	{
		GameObject motdElbowGrease = MotdMainDialog.OpenCustomMotd(MotdCardType.ElbowGrease);
		if (motdElbowGrease == null)
		{
			if (dialogPrefab != null)
			{
				SVUIManager.Instance.QueueOrOpenDialog(dialogPrefab, isQueued);
			}
		}
	}
}
