/*
 * Backs a message-of-the-day panel that introduces the cruise ship. Okay starts the intro tutorial
 * and closes the panel. Closing removes the hosting MOTD dialog when one is set, otherwise this
 * object's own dialog.
 */
using UnityEngine;

using Wellezo.Core.Util;

public class CruiseShipIntroMotdViewModel : ViewModelBase, IMotdData 
{
	public CruiseShipIntroMotdViewModel()
	{
	}


	public ProtoMotd MotdData {
		get;
		set;
	}

	public MotdMainDialog MotdMainDialog {
		get;
		set;
	}

	public override void Initialize (ViewModelBase parent, params object[] models)
	{
		base.Initialize (parent, models);
	}

	public void Awake()
	{
		Initialize (null);
	}

	private void OnCloseClick()
	{
		ClosePanel();
	}

	public void OnOkayClick()
	{
		CruiseShipIntroFTUEState.RaiseStartFtue();
		ClosePanel();
	}

	public void ClosePanel()
	{
		if (MotdMainDialog != null)
		{
			SVUIManager.Instance.CloseDialog(MotdMainDialog.gameObject, false);
		}
		else
		{
			SVUIManager.Instance.CloseDialog(gameObject, false);
		}
	}
}
