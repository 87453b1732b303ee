/// <summary>One card of the summary shown when social boost rewards are collected.</summary>
public class SocialBoostCollectSummaryCardModel
{
}
