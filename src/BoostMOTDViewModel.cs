/// <summary>
/// Shows a boost offer inside a Motd dialog. Assigning MotdData switches the inherited boost group
/// to the card's proto id when that id is set. Purchase clicks log a "hud_clicks" count before the
/// base purchase flow runs, and closing targets either its own dialog or the host MotdMainDialog.
/// </summary>
public class BoostMOTDViewModel : BoostViewModel, IMotdData
{
	public MotdMainDialog MotdMainDialog	{ get; set; }
	public ProtoMotd _MotdData;
	public ProtoMotd MotdData
	{
		get { return _MotdData; }
		set
		{
			_MotdData = value;
			if (!string.IsNullOrEmpty(_MotdData.cardDataProtoId))
			{
				_boostGroupId = _MotdData.cardDataProtoId;
			}
		}
	}
	
	public override void OnCloseClick ()
	{
		SVDialog dialog = GetComponent<SVDialog>();
		if(dialog == null)
		{
			if(MotdMainDialog != null)
				SVUIManager.Instance.CloseDialog(MotdMainDialog.gameObject);
		}
		else
		{
			SVUIManager.Instance.CloseDialog(gameObject);
		}
	}
	
	public override void OnPurchaseClick()
	{
		if (MotdData != null)
		{
			StatManager.Instance.TrackCount("hud_clicks", "motd", MotdData.id, "okay");
		}
		
		base.OnPurchaseClick();
	}
}
