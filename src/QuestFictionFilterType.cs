/// <summary>
/// The kind of filter a dynamic quest applies, as the content database numbers it.
/// </summary>
public enum QuestFictionFilterType
{
}
