/*
 * Fills the speech bubble from a localization package and key, then shows it. Each method does
 * nothing when no bubble is assigned.
 */
using UnityEngine;

public class DialogSpeechBubble : MonoBehaviour 
{
	public SpeechBubble SpeechBubble;

	void ShowSpeechBubble()
	{
		if (this.SpeechBubble != null)
		{
			this.SpeechBubble.gameObject.SetActive (true);
		}
	}

	public void HideSpeechBubble()
	{
		if (this.SpeechBubble != null)
		{
			this.SpeechBubble.gameObject.SetActive (false);
		}
	}
	
	void SetSpeechBubbleText(string text)
	{
		if (this.SpeechBubble != null)
		{
			this.SpeechBubble.Content = text;
		}
	}
	
	public void SetSpeechBubbleText(string locKey, string locPackage)
	{
		// T2 receives the package first, which is the reverse of this method's parameter order.
		string content = Legacy.Wellezo.Zdk.ZLocalization.ZLoc.T2 (locPackage, locKey);
		SetSpeechBubbleText (content);
		ShowSpeechBubble();
	}

}
