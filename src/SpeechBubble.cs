using UnityEngine;

/// <summary>A speech bubble: Content is the text its label shows.</summary>
public class SpeechBubble : MonoBehaviour
{
	public UILabel ContentLabel;

	public string Content
	{
		get { return ContentLabel != null ? ContentLabel.text : string.Empty; }
		set
		{
			if (ContentLabel != null)
			{
				ContentLabel.text = value;
			}
		}
	}
}
