/// <summary>
/// An event whose challenges are played by a co-op group.
/// </summary>
public interface IProtoCoopChallengeGroup
{
}
