/// <summary>
/// Message-of-the-day card for the in-app purchase page; the MOTD dialog hands it its data and itself.
/// </summary>
public class BuyPageCardMOTD : ViewModelBase, IMotdData
{
	public ProtoMotd MotdData { get; set; }
	public MotdMainDialog MotdMainDialog { get; set; }
}
