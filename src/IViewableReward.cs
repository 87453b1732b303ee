/// <summary>
/// A reward that a view can show.
/// </summary>
public interface IViewableReward
{
}
