using System;
using UnityEngine;

/// <summary>
/// Asks the player which farm to keep when the farm on this device and the one in the cloud
/// differ: it shows both (level, XP, coins) and answers the caller once with the choice, then
/// closes. Cancel is offered only when the caller allows it.
/// </summary>
public class Farm2CloudSyncResolveDialog : MonoBehaviour
{
	public enum Choice
	{
		KeepLocal,
		KeepRemote,
		Cancel
	}

	public UILabel LocalLevelLabel;
	public UILabel LocalXPLabel;
	public UILabel LocalCoinsLabel;
	public UILabel RemoteLevelLabel;
	public UILabel RemoteXPLabel;
	public UILabel RemoteCoinsLabel;
	public GameObject CancelButton;

	private Action<Choice> _callback;

	public void DisplayLocalVsRemoteOptions(Farm2CloudSync.CloudSyncInfo localInfo, Farm2CloudSync.CloudSyncInfo remoteInfo,
	                                        bool allowCancel, Action<Choice> callback, Legacy.Wellezo.Zdk.ZDKSNID remoteNetwork)
	{
		_callback = callback;
		Show(localInfo, LocalLevelLabel, LocalXPLabel, LocalCoinsLabel);
		Show(remoteInfo, RemoteLevelLabel, RemoteXPLabel, RemoteCoinsLabel);
		if (CancelButton != null)
		{
			CancelButton.SetActive(allowCancel);
		}
	}

	private static void Show(Farm2CloudSync.CloudSyncInfo info, UILabel level, UILabel xp, UILabel coins)
	{
		SetNumber(level, info != null ? info.Level : null);
		SetNumber(xp, info != null ? info.XP : null);
		SetNumber(coins, info != null ? info.Coins : null);
	}

	private static void SetNumber(UILabel label, long? value)
	{
		if (label != null)
		{
			label.text = value.HasValue ? value.Value.ToString(System.Globalization.CultureInfo.InvariantCulture) : "?";
		}
	}

	public void OnKeepLocalClicked()
	{
		Choose(Choice.KeepLocal);
	}

	public void OnKeepRemoteClicked()
	{
		Choose(Choice.KeepRemote);
	}

	public void OnCancelClicked()
	{
		Choose(Choice.Cancel);
	}

	private void Choose(Choice choice)
	{
		Action<Choice> callback = _callback;
		_callback = null;
		SVUIManager.Instance.CloseDialog(gameObject);
		if (callback != null)
		{
			callback(choice);
		}
	}
}
