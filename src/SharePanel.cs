using System.IO;
using UnityEngine;

/// <summary>
/// Sharing a picture with text to the player's social apps through the device's share sheet, and
/// the folder where shared pictures are kept. A device without a share sheet (this headless one)
/// reports the share in the log and answers nothing.
/// </summary>
public static class SharePanel
{
	private const string ShareFolder = "Share";

	public static string GetShareImagePath()
	{
		return Path.Combine(Application.persistentDataPath, ShareFolder);
	}

	public static void ShareImageAndTextAndLink(string imagePath, string shareText, string twitterShareText, string callbackId)
	{
		Debug.Log("Share " + imagePath + ": " + shareText + " / " + twitterShareText + " (answer " + callbackId + ")");
	}
}
