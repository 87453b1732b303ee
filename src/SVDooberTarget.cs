/*
 * Registers scene objects as doober destinations in a static list, newest first, skipping those
 * created in visit mode. GetDooberTargetForItem returns the first match, so the newest target
 * whose id equals the item, or whose id is empty, wins.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SVDooberTarget : MonoBehaviour
{
	public string id = string.Empty;

	private bool createdForVisitMode;

	public static List<SVDooberTarget> targetsList = new List<SVDooberTarget>(0);

	/// <summary>
	/// The mode is captured once, so OnDestroy unregisters under the same rule Start used.
	/// </summary>
	private void Awake()
	{
		this.createdForVisitMode = SVGameManager.VisitMode;
	}

	private void Start()
	{
		if (!this.createdForVisitMode)
		{
			SVDooberTarget.targetsList.Insert(0, this);
		}
	}

	private void OnDestroy()
	{
		if (!this.createdForVisitMode && SVDooberTarget.targetsList.Contains(this))
		{
			SVDooberTarget.targetsList.Remove(this);
		}
	}

	protected virtual bool IsTargetForItem(string itemName)
	{
		if (string.IsNullOrEmpty(this.id))
		{
			return true;
		}
		return this.id == itemName;
	}

	public static GameObject GetDooberTargetForTargetId(string targetName)
	{
		GameObject result = null;
		// Without a break the last match wins, which is the oldest registered target with that id.
		foreach (SVDooberTarget target in SVDooberTarget.targetsList)
		{
			if (target.id.Equals(targetName))
			{
				result = target.gameObject;
			}
		}
		return result;
	}

	public static GameObject GetDooberTargetForItem(string itemName)
	{
		foreach (SVDooberTarget target in SVDooberTarget.targetsList)
		{
			if (target.IsTargetForItem(itemName))
			{
				return target.gameObject;
			}
		}
		return null;
	}
}
