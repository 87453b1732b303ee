using UnityEngine;

/// <summary>
/// The send-gifts panel of the "3x" gifting experiment, where a first gift between two friends
/// counts three times. It notes once it has been shown, so the gift alert stops asking for it.
/// </summary>
public class SendGiftsPanel3X : MonoBehaviour
{
	private const string kExperiment = "tt_send_gifts_3x";
	private const string kSeenPref = "SendGiftsPanel3X_Seen";

	public static bool experimentIsActive
	{
		get { return EosManager.Instance != null && EosManager.Instance.GetExperimentVariantAsInt(kExperiment) > 0; }
	}

	public static bool hasBeenSeen
	{
		get { return PlayerPrefs.GetInt(kSeenPref, 0) > 0; }
	}

	private void OnEnable()
	{
		PlayerPrefs.SetInt(kSeenPref, 1);
		PlayerPrefs.Save();
	}
}
