/// <summary>
/// A line the game writes into the chat itself (a player joined, ...).
/// </summary>
public class AllianceChatSystemTile : AllianceChatTile
{
	public string description
	{
		get { return textLabel != null ? textLabel.text : null; }
		set
		{
			if (textLabel != null)
			{
				textLabel.text = value;
			}
		}
	}

	public override void SetMessage(AllianceChatMessage message)
	{
		string text = description;
		base.SetMessage(message);
		description = text;
	}
}
