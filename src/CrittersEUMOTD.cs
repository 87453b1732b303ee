/// <summary>
/// Message-of-the-day card for the critters early-access event; the MOTD dialog hands it its data and itself.
/// </summary>
public class CrittersEUMOTD : ViewModelBase, IMotdData
{
	public ProtoMotd MotdData { get; set; }
	public MotdMainDialog MotdMainDialog { get; set; }
}
