/// <summary>Which of a quest's dialogs is shown: its intro, progress, expiring, expired or complete one.</summary>
public enum SVQuestDialogType
{
	INTRO,
	ACTIVE,
	EXPIRING,
	EXPIRED,
	COMPLETE
}
