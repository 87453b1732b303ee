using System;
using UnityEngine;

/// <summary>
/// The helping-hand dialog of the alliance chat. Opened to lend a helper to a member's request
/// (unity treatment), it shows the helpers that can be sent and sends the one picked through the
/// chat that opened it; opened from the chat's about button it only tells what helping hands are.
/// </summary>
public class HelpingHandDialog : MonoBehaviour
{
	/// <summary>The helpers to pick from, shown only when lending.</summary>
	public GameObject LendContent;

	/// <summary>The explanation, shown only when not lending.</summary>
	public GameObject AboutContent;

	private Action<string, Action<string>> _sendHelpingHand;

	public bool UnityTreatment { get; private set; }

	public void Setup(AllianceChatPanel chat, bool unityTreatment)
	{
		Setup(chat.SendHelpingHand, unityTreatment);
	}

	public void Setup(BeachClubChatContents chat, bool unityTreatment)
	{
		Setup(chat.SendHelpingHand, unityTreatment);
	}

	private void Setup(Action<string, Action<string>> sendHelpingHand, bool unityTreatment)
	{
		_sendHelpingHand = sendHelpingHand;
		UnityTreatment = unityTreatment;
		if (LendContent != null)
		{
			LendContent.SetActive(unityTreatment);
		}
		if (AboutContent != null)
		{
			AboutContent.SetActive(!unityTreatment);
		}
	}

	/// <summary>Sends the helper of the given type to the request and closes the dialog.</summary>
	public void SendHelper(string type)
	{
		if (!UnityTreatment || _sendHelpingHand == null)
		{
			return;
		}
		_sendHelpingHand(type, null);
		SVUIManager.Instance.CloseDialog(gameObject);
	}
}
