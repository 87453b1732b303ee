using System;
using UnityEngine;

/// <summary>
/// Dialog asking a player already in a co-op which co-op to be in: one card for each choice; the
/// card's join button answers the caller with that card.
/// </summary>
public class AllianceV2ChooseCoop : MonoBehaviour
{
	public GameObject Grid;
	public GameObject AllianceCardPrefab;

	private Action<AllianceV2AllianceCard> _onChosen;

	public void Setup(AllianceInfo[] choices, Action<AllianceV2AllianceCard> onChosen)
	{
		_onChosen = onChosen;
		foreach (AllianceInfo choice in choices)
		{
			if (choice == null)
			{
				continue;
			}
			AllianceV2AllianceCard card = NGUITools.AddChild(Grid, AllianceCardPrefab).GetComponent<AllianceV2AllianceCard>();
			card.AllianceInfo = choice;
			card.JoinClicked += OnCardChosen;
		}
	}

	private void OnCardChosen(AllianceV2AllianceCard card)
	{
		Action<AllianceV2AllianceCard> onChosen = _onChosen;
		_onChosen = null;
		if (onChosen != null)
		{
			onChosen(card);
		}
	}
}
