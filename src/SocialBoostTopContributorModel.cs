/// <summary>One entry of the list of a club's top social boost contributors.</summary>
public class SocialBoostTopContributorModel
{
}
