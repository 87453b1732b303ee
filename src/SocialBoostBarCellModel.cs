/// <summary>One slot of the social boost bar; filled like the other active boost slots.</summary>
public class SocialBoostBarCellModel : SocialBoostSlotModel
{
}
