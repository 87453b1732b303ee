/// <summary>
/// The category of a social daily bonus reward, as the content database numbers it.
/// </summary>
public enum SocialDailyBonusRewardType
{
}
