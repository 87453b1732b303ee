/// <summary>
/// How the content data validator reports a problem it finds.
/// </summary>
public enum DataValidatorProblemSeverity
{
	Warning,
	Error
}
