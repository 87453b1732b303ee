/// <summary>
/// The volume group a sound plays in.
/// </summary>
public enum ProtoSoundGroup
{
	fx,
	music
}
