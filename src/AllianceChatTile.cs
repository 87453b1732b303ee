using UnityEngine;

/// <summary>
/// One row of the co-op chat list: holds the message it shows and writes its text.
/// </summary>
public class AllianceChatTile : MonoBehaviour
{
	public UILabel nameLabel;
	public UILabel textLabel;

	private AllianceChatMessage _message;

	public AllianceChatMessage Message
	{
		get { return _message; }
	}

	public virtual void SetMessage(AllianceChatMessage message)
	{
		_message = message;
		if (nameLabel != null)
		{
			nameLabel.text = message.PlayerName;
		}
		if (textLabel != null)
		{
			textLabel.text = message.Text;
		}
	}
}
