/// <summary>
/// Shows loading progress: a localization key, the progress from 0 to 1, and pairs of
/// replacement names and values for the key's text.
/// </summary>
public delegate void LoadingScreenProgressFunc(string locKey, float progress, params object[] replacements);
