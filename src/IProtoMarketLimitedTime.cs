/// <summary>
/// A market record that can be sold for a limited time only.
/// </summary>
public interface IProtoMarketLimitedTime
{
}
