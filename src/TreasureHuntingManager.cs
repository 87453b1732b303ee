using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Treasure hunting around the lighthouse: whether the lighthouse (and with it the sea sector) is
/// unlocked, by the lighthouse's unlock level or an early access purchase, whether its merchant
/// is, and taking the camera there.
/// </summary>
public static class TreasureHuntingManager
{
	/// <summary>Where a treasure hunting search takes place.</summary>
	public enum Sector
	{
		Land,
		Sea
	}

	private static ProtoMerchant LighthouseData
	{
		get { return SVProtoDatabase.GetDataByTypeAndId<ProtoMerchant>(LighthouseMerchantBehavior.LighthouseMerchantId); }
	}

	public static bool isUnlocked()
	{
		if (InventoryHelper.GetFlag(LighthouseEarlyAccessMOTD.PurchasedFlag) > 0)
		{
			return true;
		}
		ProtoMerchant lighthouse = LighthouseData;
		SVLevelManager levelManager = SVLevelManager.Instance;
		return lighthouse != null && levelManager != null && levelManager.Level >= lighthouse.levelUnlock;
	}

	/// <summary>
	/// Moves the camera to the lighthouse on the farm; startRound also marks the arrow on it so the
	/// player taps it to begin a round. Nothing happens while the lighthouse is not on the farm.
	/// </summary>
	public static void GoThere(bool startRound)
	{
		LighthouseMerchantBehavior standing = UnityEngine.Object.FindObjectOfType<LighthouseMerchantBehavior>();
		if (standing == null)
		{
			return;
		}
		GameObject lighthouse = standing.gameObject;
		float zoomDistance = SVRtsCameraController.GetNonNormalizedDistance(1.0f);
		SVRtsCameraController.FocusCameraAt(lighthouse.transform.position, zoomDistance, (Action)null, 2.0f, false);
		if (startRound)
		{
			BouncyArrow.AttachArrowToWorld(lighthouse, lighthouse.transform.position, BouncyArrow.ArrowDirection.Down, 50, 50, BouncyArrow.ArrowStyle.Tap);
		}
	}

	/// <summary>The HUD button shows wherever the lighthouse exists in the content.</summary>
	public static object isLighthouseHudIconEnabled(ProtoExpressionEvalContext evalContext, object[] args)
	{
		return LighthouseData != null;
	}

	public static object isLighthouseUnlocked(ProtoExpressionEvalContext evalContext, object[] args)
	{
		return isUnlocked();
	}

	/// <summary>The merchant opens once the lighthouse is unlocked and its first tutorial is done.</summary>
	public static object isLighthouseMerchantUnlocked(ProtoExpressionEvalContext evalContext, object[] args)
	{
		return isUnlocked() && LighthouseMerchantBehavior.isFirstFtueFinished();
	}

	/// <summary>The sea sector opens with the lighthouse, while treasure hunting is on.</summary>
	public static object isSeaSectorActive(ProtoExpressionEvalContext evalContext, object[] args)
	{
		return TreasureHuntingMode.Instance != null && isUnlocked();
	}
}
