/*
 * MOTD card for the running event. It shows a countdown to the first quest's finish time and sends
 * the player to the next unfinished quest. Start caches the first quest, and Update refreshes the
 * label every frame from that cache. The go button tracks a click, closes the main dialog, then
 * opens the dialog of the first of the three quests not yet completed.
 */
using UnityEngine;

public class CaliforniaCowPanel : MonoBehaviour, IMotdData
{
    public UILabel TimerTimeLabel;    
    public string QuestID1 = "QST_MARIE_CHAPTER1_S5Q1";
	public string QuestID2 = "QST_MARIE_CHAPTER1_S5Q2";
	public string QuestID3 = "QST_MARIE_CHAPTER1_S5Q3";
	
    public ProtoMotd MotdData { get; set; }
    public MotdMainDialog MotdMainDialog { get; set; }
    
    /// <summary>
    /// Cached in Start. It stays null when the quest manager is missing, which makes the timer show
    /// zero.
    /// </summary>
    private ProtoQuest quest;

    void Start()
    {
        if (!Application.isPlaying)
        {
            return;
        }
		
		SVQuestManager questMan = SVQuestManager.Instance;
        if (questMan != null)
        {
			quest = questMan.GetQuest(QuestID1);
        }

        UpdateTimerLabel();
    }
		
    private void UpdateTimerLabel()
    {
        if (TimerTimeLabel != null)
        {
            int timeRemaining = 0;

            if (quest != null)
            {
                // Clamped at 0 so a passed finish time shows zero rather than a negative count. A
                // missing finishBy falls back to 0L, which also clamps to zero.
                timeRemaining = Mathf.Max(0, (int)SVTime.SecondsUntil(quest.finishBy.EvaluateOrDefault(0L)));
            }

            string timeString = SVTime.SecondsAsFormattedString(timeRemaining, 2, "dhms%");

            // Empty formatter output is replaced so that the label never goes blank.
            if (string.IsNullOrEmpty(timeString))
            {
                timeString = "0s";
            }

            timeString = timeString.Trim();
            TimerTimeLabel.text = timeString;
        }
    }

    void Update()
    {		
        if (!Application.isPlaying)
        {
            return;
        }
		
        UpdateTimerLabel();
    }
	
	private void OnGoToQuest()
	{
		StatManager.Instance.TrackCount("hud_clicks", "motd", "california_cow", "play", 1);
		if (this.MotdMainDialog != null)
		{
			SVUIManager.Instance.CloseDialog(this.MotdMainDialog.gameObject, false);
		}
		
		SVQuestManager questMan = SVQuestManager.Instance;
		if (questMan == null)
		{
			return;
		}
		
		ProtoQuest quest = null;
		
		// Example: if the first quest is completed and the second is not, the second quest's
		// dialog opens. If both are done, the third opens whatever its state.
		if (SVQuestManager.isQuestCompleted(QuestID1)) 
		{
			if (SVQuestManager.isQuestCompleted(QuestID2)) 
			{
				quest = questMan.GetQuest(QuestID3);
			}
			else
			{
				quest = questMan.GetQuest(QuestID2);
			}
		}
		else 
		{
        	quest = questMan.GetQuest(QuestID1);
		}

        questMan.ShowDialog(quest);
	}
	
		private void OnCloseClick()
		{
				ClosePanel();
		}
	
		public void ClosePanel()
		{

				SVDialog dialog = this.GetComponent<SVDialog>();
				if (dialog == null)
				{
						if (this.MotdMainDialog != null)
						{
								SVUIManager.Instance.CloseDialog(this.MotdMainDialog.gameObject, false);
						}
				}
				else
				{

						SVUIManager.Instance.CloseDialog(this.gameObject, false);
				}
		}
}
