using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The castle keep dialog, with its tabs; Setup selects the default tab, lists a card for each ruin
/// (CastleKeepAnimalCard: the player's ruin, or the market's) and a card for each achievement the
/// player has unlocked (in group and sequence order) under the achievements tab.
/// </summary>
public class CastleKeepDialog : MonoBehaviour
{
	/// <summary>
	/// Whether the achievements tab is offered; the opening button selects it only then.
	/// </summary>
	public static bool AchievementsEnabled = true;

	public GameSettingsTab achievementsTab;
	public GameSettingsTab defaultTab;
	public UIGrid AchievementGrid;
	public CastleKeepAchievementCard AchievementCardPrefab;
	public UIGrid RuinGrid;
	public CastleKeepAnimalCard RuinCardPrefab;

	private readonly List<CastleKeepAchievementCard> _cards = new List<CastleKeepAchievementCard>();

	public void Setup()
	{
		if (achievementsTab != null)
		{
			achievementsTab.gameObject.SetActive(AchievementsEnabled);
		}
		if (defaultTab != null)
		{
			defaultTab.Select();
		}
		ListRuins();
		ListAchievements();
	}

	private void ListRuins()
	{
		if (RuinGrid == null || RuinCardPrefab == null)
		{
			return;
		}
		NGUITools.DestroyChildren(RuinGrid.transform);
		foreach (ProtoRuin ruin in SVProtoDatabase.GetDataByType<ProtoRuin>().Values)
		{
			CastleKeepAnimalCard card = NGUITools.AddChild(RuinGrid.gameObject, RuinCardPrefab.gameObject).GetComponent<CastleKeepAnimalCard>();
			card.name = "Ruin_" + ruin.id;
			card.Setup(ruin, this);
		}
		RuinGrid.Reposition();
	}

	private void ListAchievements()
	{
		foreach (CastleKeepAchievementCard card in _cards)
		{
			NGUITools.Destroy(card.gameObject);
		}
		_cards.Clear();
		SVAchievementManager manager = SVAchievementManager.Instance;
		if (AchievementGrid == null || AchievementCardPrefab == null || manager == null)
		{
			return;
		}
		List<ProtoAchievement> achievements = new List<ProtoAchievement>();
		foreach (ProtoAchievement achievement in SVProtoDatabase.GetDataByType<ProtoAchievement>().Values)
		{
			if (manager.IsUnlocked(achievement.id))
			{
				achievements.Add(achievement);
			}
		}
		achievements.Sort((a, b) => a.group == b.group ? a.sequence.CompareTo(b.sequence) : string.CompareOrdinal(a.group, b.group));
		foreach (ProtoAchievement achievement in achievements)
		{
			CastleKeepAchievementCard card = NGUITools.AddChild(AchievementGrid.gameObject, AchievementCardPrefab.gameObject).GetComponent<CastleKeepAchievementCard>();
			card.name = "Achievement_" + achievement.id;
			card.Setup(achievement);
			_cards.Add(card);
		}
		AchievementGrid.Reposition();
	}
}
