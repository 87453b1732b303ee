/*
 * Card that grants speed seeds on its button, sets an optional flag, tracks the click and closes.
 * A close stat is tracked on destroy only when the grant button was not used.
 */
using UnityEngine;

public class SpeedSeedGrantMOTD : MonoBehaviour, IMotdData
{
	public string GrantedFlag;
	public string AmountSetting;
	public Transform IconAnchor;
	
	#region IMotdData implementation

	public ProtoMotd MotdData
	{
		get;
		set;
	}
	
	public MotdMainDialog MotdMainDialog { get; set; }

	#endregion

	bool cta;
	
	/// <summary>
	/// Defaults to 1 when no setting name is given; otherwise the setting value truncated to an
	/// int.
	/// </summary>
	int grantAmount
	{
		get
		{
			return (string.IsNullOrEmpty(AmountSetting)) ? 1 : (int)SVProtoDatabase.GetSetting(AmountSetting);
		}
	}
	
	private void OnDestroy()
	{
		// The cta check keeps a grant from also counting as a close. The close stat is tracked
		// only when this card is the main dialog's selected card.
		if (this != null && MotdData != null && !cta)
		{
			// track close only if not CTA nad this is the currently selected motdid
			if(this.MotdMainDialog != null && MotdMainDialog.SelectedMotdId == MotdData.id)
			{
				StatManager.Instance.TrackCount("hud_clicks", "motd", MotdData.id, "close");
			}
		}
	}
	
	private void OnGrantClick()
	{
		if (grantAmount > 0)
		{
			// Nothing is shown when the setting gives zero or less.
			UIHelper.DooberReward("speedseed", grantAmount, IconAnchor.position, 0, false);
		}

		if (!string.IsNullOrEmpty(GrantedFlag))
		{
			InventoryHelper.SetFlag(GrantedFlag, 1);
		}

		if (MotdData != null)
		{
			StatManager.Instance.TrackCount("hud_clicks", "motd", MotdData.id, "click");
		}

		// Set before ClosePanel so that OnDestroy sees it.
		cta = true;
		
		ClosePanel();
	}
	
	public void ClosePanel()
	{
		var dialog = GetComponent<SVDialog>();
		if (dialog == null)
		{
			if (this.MotdMainDialog != null)
			{
				SVUIManager.Instance.CloseDialog(this.MotdMainDialog.gameObject);
			}
		}
		else
		{
			SVUIManager.Instance.CloseDialog(gameObject);
		}
	}
}
