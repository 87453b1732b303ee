/// <summary>
/// Two flow steps; a default value reads as NotStarted.
/// </summary>
public enum AllianceFlowState
{
	NotStarted,
	RebuiltEmbassy,
}
