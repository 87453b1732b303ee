/// <summary>
/// A tab of the settings and social dialogs; all its behaviour is ToggleTab's.
/// </summary>
public class GameSettingsTab : ToggleTab
{
}
