/*
 * MOTD card shown after the event ends. Removing the quest picks which of the three chapter quests
 * to expire, dismisses this card and sets a flag. The static visibility check reads that flag to
 * hide the card from then on. Closing goes through the card's own SVDialog when it has one,
 * otherwise through the main dialog.
 */
using UnityEngine;

public class CaliforniaCowEndedPanel : MonoBehaviour, IMotdData
{
    public UILabel TimerTimeLabel;    
    public string QuestID1 = "QST_MARIE_CHAPTER1_S5Q1";
	public string QuestID2 = "QST_MARIE_CHAPTER1_S5Q2";
	public string QuestID3 = "QST_MARIE_CHAPTER1_S5Q3";

	public ProtoMotd MotdData { get; set; }
    public MotdMainDialog MotdMainDialog { get; set; }

    void Start()
    {
        if (!Application.isPlaying)
        {
            return;
        }
    }		

    void Update()
    {
        if (!Application.isPlaying)
        {
            return;
        }
    }
	
	private void OnRemoveQuest()
	{
		// hide quest;
		SVQuestManager questMan = SVQuestManager.Instance;
		// Defaults to the first quest. If that one is not active, the second is used when it is
		// active, otherwise the third, whatever its state.
		ProtoQuest quest = questMan.GetQuest(QuestID1);
		if ( questMan.GetState(QuestID1) != ProtoQuestState.Active ) {
			if ( questMan.GetState(QuestID2) == ProtoQuestState.Active){
				quest = questMan.GetQuest(QuestID2);
			} else {
				quest = questMan.GetQuest(QuestID3);
			}
		}
		
		questMan.RemoveExpiredQuest(quest);			
		
		this.MotdMainDialog.DismissCardNow(this);
		
		// Once this flag is non-zero, canShowCaliforniaCowEventEndedMotd returns false.
		InventoryHelper.SetFlag("MotdCaliforniaCowEndedDontShow", 1);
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
	
	/// <summary>
	/// Ignores its context and arguments and returns true only while the dont-show flag is 0.
	/// </summary>
	public static object canShowCaliforniaCowEventEndedMotd(ProtoExpressionEvalContext evalContext, object[] args)
	{
		
		int playerFlag = (int) InventoryHelper.GetFlag( "MotdCaliforniaCowEndedDontShow" );
		
		if ( playerFlag != 0 ){
			return false;	
		}
		
		return true;
	}
}
