using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The message-of-the-day dialog. It shows one card a MOTD (the MOTD's prefab, made a child of
/// CardRoot), hands each card its MOTD and itself through IMotdData, and closes when its last card
/// is dismissed. Opened for given MOTDs, or for the active ones of MotdManager.
/// </summary>
public class MotdMainDialog : SVDialog
{
	public GameObject CardRoot;

	/// <summary>Set when the player opened the dialog from a banner rather than at start-up.</summary>
	public bool ManuallyOpened;

	/// <summary>The MOTD whose card is selected first when opened manually.</summary>
	public string ManualCenterCardId;

	private readonly List<ProtoMotd> _motds = new List<ProtoMotd>();
	private readonly List<GameObject> _cards = new List<GameObject>();
	private readonly List<ProtoMotd> _cardMotds = new List<ProtoMotd>();

	public string SelectedMotdId { get; private set; }

	public static MotdMainDialog OpenCustomMotd(ProtoMotd motd)
	{
		return OpenCustomMotd(motd, false, false, false);
	}

	public static MotdMainDialog OpenCustomMotd(ProtoMotd motd, bool checkRequirements, bool checkExperiment, bool checkLevel)
	{
		if (motd == null || !CanShow(motd, checkRequirements, checkExperiment, checkLevel))
		{
			return null;
		}
		MotdMainDialog dialog = SVUIManager.Instance.OpenCustomDialog<MotdMainDialog>();
		if (dialog != null)
		{
			dialog.Show(new List<ProtoMotd> { motd });
		}
		return dialog;
	}

	/// <summary>Shows a card for each of the MOTDs.</summary>
	public void Show(List<ProtoMotd> motds)
	{
		_motds.Clear();
		_motds.AddRange(motds);
		PopulateMotdCards();
	}

	/// <summary>
	/// Opens the first MOTD of the card type that passes every check; returns the dialog's object,
	/// or null when none can be shown.
	/// </summary>
	public static GameObject OpenCustomMotd(MotdCardType cardType)
	{
		MotdMainDialog dialog = OpenCustomMotd(cardType, true, true, true);
		return dialog != null ? dialog.gameObject : null;
	}

	public static MotdMainDialog OpenCustomMotd(MotdCardType cardType, bool checkRequirements, bool checkExperiment, bool checkLevel,
	                                            string cardProtoDataId = null, string motdId = null)
	{
		ProtoMotd motd = GetProtoMotdToShow(cardType, checkRequirements, checkExperiment, checkLevel, cardProtoDataId, motdId);
		return OpenCustomMotd(motd, false, false, false);
	}

	/// <summary>
	/// The MOTD named by motdId, or else the first of the card type (and card data, when given)
	/// that passes the asked checks; null when there is none.
	/// </summary>
	public static ProtoMotd GetProtoMotdToShow(MotdCardType cardType, bool checkRequirements, bool checkExperiment, bool checkLevel,
	                                           string cardProtoDataId = null, string motdId = null)
	{
		if (motdId != null)
		{
			ProtoMotd named = SVProtoDatabase.GetDataByTypeAndId<ProtoMotd>(motdId);
			return (named != null && CanShow(named, checkRequirements, checkExperiment, checkLevel)) ? named : null;
		}
		foreach (ProtoMotd motd in SVProtoDatabase.GetDataByType<ProtoMotd>().Values)
		{
			if (motd.cardType != cardType)
			{
				continue;
			}
			if (cardProtoDataId != null && Array.IndexOf(motd.getCardDataProtoIds(), cardProtoDataId) < 0)
			{
				continue;
			}
			if (CanShow(motd, checkRequirements, checkExperiment, checkLevel))
			{
				return motd;
			}
		}
		return null;
	}

	private static bool CanShow(ProtoMotd motd, bool checkRequirements, bool checkExperiment, bool checkLevel)
	{
		if (checkLevel && SVLevelManager.Instance != null && SVLevelManager.Instance.Level < motd.levelRequirement)
		{
			return false;
		}
		if (checkExperiment && !string.IsNullOrEmpty(motd.experimentName) && motd.variants != null && motd.variants.Length > 0)
		{
			int variant = EosManager.Instance.GetExperimentVariantAsInt(motd.experimentName);
			if (Array.IndexOf(motd.variants, variant) < 0)
			{
				return false;
			}
		}
		if (checkRequirements && !motd.customRequirements.IsNullOrEmpty() && !motd.customRequirements.EvaluateOrDefault(false))
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Builds the cards anew. With no MOTD given, or when opened manually, the active MOTDs of
	/// MotdManager are shown.
	/// </summary>
	public void PopulateMotdCards()
	{
		if (ManuallyOpened || _motds.Count == 0)
		{
			_motds.Clear();
			if (MotdManager.Instance != null)
			{
				_motds.AddRange(MotdManager.Instance.ActiveCards);
			}
		}

		foreach (GameObject card in _cards)
		{
			Destroy(card);
		}
		_cards.Clear();
		_cardMotds.Clear();

		GameObject root = CardRoot != null ? CardRoot : gameObject;
		foreach (ProtoMotd motd in _motds)
		{
			GameObject prefab = string.IsNullOrEmpty(motd.prefab) ? null : SVAssetManager.Load<GameObject>(motd.prefab);
			if (prefab == null)
			{
				continue;
			}
			GameObject card = NGUITools.AddChild(root, prefab);
			foreach (IMotdData data in card.GetComponentsInChildren<IMotdData>(true))
			{
				data.MotdData = motd;
				data.MotdMainDialog = this;
			}
			_cards.Add(card);
			_cardMotds.Add(motd);
		}

		SelectedMotdId = null;
		if (ManuallyOpened && ManualCenterCardId != null && _cardMotds.Exists(m => m.id == ManualCenterCardId))
		{
			SelectedMotdId = ManualCenterCardId;
		}
		else if (_cardMotds.Count > 0)
		{
			SelectedMotdId = _cardMotds[0].id;
		}
	}

	/// <summary>
	/// Removes the card that holds the given component; the dialog closes when no card is left.
	/// </summary>
	public void DismissCardNow(Component cardComponent)
	{
		for (int i = 0; i < _cards.Count; ++i)
		{
			GameObject card = _cards[i];
			if (card != null && cardComponent != null && IsUnder(cardComponent.transform, card.transform))
			{
				ProtoMotd motd = _cardMotds[i];
				_cards.RemoveAt(i);
				_cardMotds.RemoveAt(i);
				_motds.Remove(motd);
				Destroy(card);
				if (motd.id == SelectedMotdId)
				{
					SelectedMotdId = _cardMotds.Count > 0 ? _cardMotds[0].id : null;
				}
				break;
			}
		}
		if (_cards.Count == 0)
		{
			CloseDialog();
		}
	}

	private static bool IsUnder(Transform child, Transform ancestor)
	{
		for (Transform t = child; t != null; t = t.parent)
		{
			if (t == ancestor)
			{
				return true;
			}
		}
		return false;
	}
}
