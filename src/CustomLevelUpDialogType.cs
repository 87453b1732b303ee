/// <summary>
/// Declares no named values, so no dialog type can be picked by name.
/// </summary>
public enum CustomLevelUpDialogType
{
}
