using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Themed content events (ProtoThemedContent): which theme runs now (between its start and end
/// times), its phases (one quest each), its social gift item, and the themed-event functions of
/// the content expressions.
/// </summary>
public class ThemedContentManager : MonoBehaviour
{
	public static ThemedContentManager Instance { get; private set; }

	private void Awake()
	{
		Instance = this;
	}

	private void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	private static long StartTime(ProtoThemedContent theme)
	{
		return theme.startTimeExpression.EvaluateOrDefault(0L);
	}

	private static long EndTime(ProtoThemedContent theme)
	{
		return theme.endTimeExpression.EvaluateOrDefault(0L);
	}

	private static bool IsRunning(ProtoThemedContent theme)
	{
		long now = SVTime.CurrentUnix();
		return theme != null && StartTime(theme) <= now && now < EndTime(theme);
	}

	private static ProtoThemedContent GetTheme(object themeId)
	{
		return SVProtoDatabase.GetDataByTypeAndId<ProtoThemedContent>(themeId as string);
	}

	/// <summary>The id of the theme running now; null when none runs.</summary>
	public static string GetActiveThemeId()
	{
		foreach (ProtoThemedContent theme in SVProtoDatabase.GetDataByType<ProtoThemedContent>().Values)
		{
			if (IsRunning(theme))
			{
				return theme.id;
			}
		}
		return null;
	}

	/// <summary>The item players gift each other in the running theme; null when none runs.</summary>
	public static string GetSocialGiftItemId()
	{
		ProtoThemedContent theme = GetTheme(GetActiveThemeId());
		return theme == null || string.IsNullOrEmpty(theme.socialGiftItemId) ? null : theme.socialGiftItemId;
	}

	/// <summary>The index of the running theme's first phase whose quest is active; -1 when none is.</summary>
	public int GetActivePhaseIndex()
	{
		ProtoThemedContent theme = GetTheme(GetActiveThemeId());
		if (theme == null || theme.phases == null)
		{
			return -1;
		}
		return theme.phases.FindIndex(phase => SVQuestManager.isQuestActive(phase.questId));
	}

	public static object GetThemeStartTime(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("themedEventStartTime", args, new string[] { "ThemeId" });
		ProtoThemedContent theme = GetTheme(args[0]);
		return theme == null ? 0L : StartTime(theme);
	}

	public static object GetThemeEndTime(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("themedEventEndTime", args, new string[] { "ThemeId" });
		ProtoThemedContent theme = GetTheme(args[0]);
		return theme == null ? 0L : EndTime(theme);
	}

	/// <summary>How far the theme has run, from 0 at its start to 1 at its end.</summary>
	public static object GetThemeTimeProgressPct(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("themedEventTimeProgressPct", args, new string[] { "ThemeId" });
		ProtoThemedContent theme = GetTheme(args[0]);
		if (theme == null)
		{
			return 0f;
		}
		long start = StartTime(theme);
		long length = EndTime(theme) - start;
		return length <= 0 ? 0f : Mathf.Clamp01((float)(SVTime.CurrentUnix() - start) / length);
	}

	/// <summary>Whether the theme runs now; onOffType "art" or "quest" also asks that part's switch.</summary>
	public static object IsThemeIdActive(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("themedEventIsThemeActive", args, new string[] { "ThemeId", "onOffType" });
		ProtoThemedContent theme = GetTheme(args[0]);
		if (!IsRunning(theme))
		{
			return false;
		}
		string onOffType = args[1] as string;
		if (onOffType == "art")
		{
			return theme.artOnOffExpression.EvaluateOrDefault(true);
		}
		if (onOffType == "quest")
		{
			return theme.questOnOffExpression.EvaluateOrDefault(true);
		}
		return true;
	}

	/// <summary>Whether the theme runs and the quest of its phase at the index is active.</summary>
	public static object IsThemePhaseActive(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("themedEventIsThemePhaseActive", args, new string[] { "ThemeId", "PhaseIndex" });
		ProtoThemedContent theme = GetTheme(args[0]);
		int index = Convert.ToInt32(args[1]);
		return IsRunning(theme) && theme.phases != null && index >= 0 && index < theme.phases.Count
			&& SVQuestManager.isQuestActive(theme.phases[index].questId);
	}

	/// <summary>The theme's place among all themes in order of their start; -1 for an unknown theme.</summary>
	public static object GetThemeHeroHouseIndex(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("themedEventHeroHouseIndex", args, new string[] { "ThemeId" });
		List<ProtoThemedContent> themes = SVProtoDatabase.GetDataByType<ProtoThemedContent>().Values.OrderBy(StartTime).ToList();
		return themes.FindIndex(t => t.id == args[0] as string);
	}
}
