/*
 * Closes every open dialog when this dialog is destroyed.
 */
using UnityEngine;

public class SpeedSeedSentDialog : MonoBehaviour
{
	private void OnDestroy()
	{
		SVUIManager.Instance.CloseAllDialogs();
	}
}
