using UnityEngine;

/// <summary>
/// A player's chat line; its more-options button asks the panel for the report/block menu.
/// </summary>
public class AllianceChatMessageTile : AllianceChatTile
{
	public delegate void MoreOptionsHandler(object sender, AllianceChatMessage message, Transform buttonTransform);

	public event MoreOptionsHandler MoreOptionsClicked;

	public GameObject MoreOptionsButton;

	public override void SetMessage(AllianceChatMessage message)
	{
		base.SetMessage(message);
		if (MoreOptionsButton != null)
		{
			MoreOptionsButton.SetActive(!message.FromMyself);
		}
	}

	// Sent by the more-options button.
	public void OnMoreOptionsClicked()
	{
		if (MoreOptionsClicked != null)
		{
			MoreOptionsClicked(this, Message, MoreOptionsButton != null ? MoreOptionsButton.transform : transform);
		}
	}
}
