using System;
using UnityEngine;

/// <summary>
/// A member's request for a knight; others lend one through it until a lend answers it.
/// </summary>
public class AllianceChatHeroTile : AllianceChatTile
{
	public event Action<AllianceChatTile> sendEdictClicked;

	public GameObject LendButton;
	public UILabel answeredLabel;

	private AllianceChatMessage _answer;

	public bool IsAnswered
	{
		get { return _answer != null; }
	}

	public override void SetMessage(AllianceChatMessage message)
	{
		base.SetMessage(message);
		Refresh();
	}

	public void MarkAsAnswered(AllianceChatMessage lend)
	{
		_answer = lend;
		Refresh();
	}

	// Sent by the lend button.
	public void OnSendEdictClicked()
	{
		if (!IsAnswered && sendEdictClicked != null)
		{
			sendEdictClicked(this);
		}
	}

	private void Refresh()
	{
		bool canLend = !IsAnswered && Message != null && !Message.FromMyself;
		if (LendButton != null)
		{
			LendButton.SetActive(canLend);
		}
		if (answeredLabel != null)
		{
			answeredLabel.text = IsAnswered ? _answer.PlayerName : string.Empty;
		}
	}
}
