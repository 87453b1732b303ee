using System;
using System.Collections;
using Legacy.Wellezo.Zdk.ZLocalization;
using UnityEngine;

/// <summary>
/// Shows toasters: the icon toaster (a message with up to two icons and labels) for info, event and
/// no-connection ("MDS") messages, and the action toaster with one button. Each is a copy of its
/// prefab from Toasters/, placed on the UI, that dismisses itself after its time.
/// </summary>
public static class ToasterHelper
{
	private const string IconToasterPrefab = "Toasters/IconToaster";
	private const string ActionToasterPrefab = "Toasters/GenericActionToaster";
	private const string DefaultMDSKey = "MDSToaster";

	private static SVToaster Spawn(string prefabPath, float timeout)
	{
		if (SVUIManager.Instance == null)
		{
			return null;
		}
		GameObject prefab = SVAssetManager.Load<GameObject>(prefabPath);
		if (prefab == null)
		{
			return null;
		}
		GameObject go = SVUIManager.Instance.CreateUIElement(prefab);
		SVToaster toaster = go.GetComponent<SVToaster>();
		if (toaster == null)
		{
			toaster = go.AddComponent<SVToaster>();
		}
		toaster.Timeout = timeout;
		return toaster;
	}

	public static SVToaster ShowTwoIconToaster(string message, string leftIcon, string rightIcon, string leftLabel, string rightLabel, float timeout = 3f)
	{
		SVToaster toaster = Spawn(IconToasterPrefab, timeout);
		if (toaster != null)
		{
			TwoIconToasterViewModel view = toaster.GetComponent<TwoIconToasterViewModel>();
			if (view != null)
			{
				view.Setup(message, leftIcon, rightIcon, leftLabel, rightLabel);
			}
		}
		return toaster;
	}

	/// <summary>An event's toaster: the event icon on the left, the reward icon and label on the right.</summary>
	public static SVToaster ShowEventToaster(string message, string eventIcon, string rewardIcon, string leftLabel, string rightLabel, float timeout)
	{
		return ShowTwoIconToaster(message, eventIcon, rewardIcon, leftLabel, rightLabel, timeout);
	}

	public static SVToaster ShowOneIconToaster(string message, string icon, string label, float timeout)
	{
		return ShowTwoIconToaster(message, icon, null, label, null, timeout);
	}

	public static SVToaster ShowInfoToaster(string message, float timeout = 3f, string iconName = null)
	{
		return ShowTwoIconToaster(message, iconName, null, null, null, timeout);
	}

	/// <summary>The no-connection toaster, with the text of locKey (the default message when null).</summary>
	public static SVToaster ShowMDSToaster(float duration = 5f, string locKey = null)
	{
		return ShowInfoToaster(ZLoc.T2("Dialogs", string.IsNullOrEmpty(locKey) ? DefaultMDSKey : locKey), duration);
	}

	/// <summary>Shows the no-connection toaster after wait seconds.</summary>
	public static void WaitAndShowMDSToaster(float wait, float duration)
	{
		if (SVUIManager.Instance != null)
		{
			SVUIManager.Instance.StartCoroutine(ShowMDSToasterAfter(wait, duration));
		}
	}

	private static IEnumerator ShowMDSToasterAfter(float wait, float duration)
	{
		yield return new WaitForSeconds(wait);
		ShowMDSToaster(duration);
	}

	/// <summary>A toaster with one button: callback runs on a tap on it, then it goes.</summary>
	public static GenericActionToaster ShowGenericActionToaster(string description, string actionText, Action callback, float dismissTimeout, bool allowOnTopOfDialog, UIScreenAnchor location)
	{
		SVToaster toaster = Spawn(ActionToasterPrefab, 0f);
		if (toaster == null)
		{
			return null;
		}
		toaster.spawnLocation = location;
		GenericActionToaster action = toaster.GetComponent<GenericActionToaster>();
		if (action != null)
		{
			action.Description = description;
			action.ActionText = actionText;
			action.callback = callback;
			action.dismissTimeout = dismissTimeout;
			action.allowOnTopOfDialog = allowOnTopOfDialog;
		}
		return action;
	}
}
