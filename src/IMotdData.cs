/// <summary>
/// A card shown in the message-of-the-day dialog: the dialog hands it its data and itself.
/// </summary>
public interface IMotdData
{
	ProtoMotd MotdData { get; set; }
	MotdMainDialog MotdMainDialog { get; set; }
}
