using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Actions that content and tutorials trigger: finding objects by name, panning the camera to a
/// place while the player waits, and the goto* expression functions that take the player to a
/// building, an expansion, the market, the storage or where an item is made.
/// </summary>
public static class GameActionUtils
{
	private const string kStorageDialog = "Barn-New";

	public static GameObject FindObjectByName(string objectName)
	{
		return string.IsNullOrEmpty(objectName) ? null : GameObject.Find(objectName);
	}

	/// <summary>Expression: whether an object of that name is in the scene.</summary>
	public static object DoesObjectExist(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("DoesObjectExist", args, new[] { "name" });
		return FindObjectByName((string)args[0]) != null;
	}

	/// <summary>
	/// True when the object's path in the hierarchy ("Parent/Child") is the path given or ends
	/// with it.
	/// </summary>
	public static bool isValidPath(GameObject target, string path)
	{
		string fullPath = target.name;
		for (Transform parent = target.transform.parent; parent != null; parent = parent.parent)
		{
			fullPath = parent.name + "/" + fullPath;
		}
		return fullPath == path || fullPath.EndsWith("/" + path, StringComparison.Ordinal);
	}

	/// <summary>Moves the camera to the position at the distance (0 keeps it), then calls back.</summary>
	public static void PanCameraUninterrupted(Vector3 target, float distance, Action onComplete = null, bool disableBounds = false, bool instant = false)
	{
		SVRtsCameraController.FocusCameraAt(target, distance, onComplete, instant ? 0f : 2f, disableBounds);
	}

	/// <summary>Moves the camera so that the target shows at the screen point.</summary>
	public static void PanCameraUninterruptedOffset(Vector3 target, Vector3 screenPoint, float distance)
	{
		Camera camera = Camera.main;
		if (camera != null)
		{
			// The offset on the ground between where the point and the screen centre look at.
			Vector3 centre = camera.ScreenToWorldPoint(new Vector3(Screen.width / 2, Screen.height / 2, distance));
			Vector3 point = camera.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, distance));
			target += centre - point;
		}
		PanCameraUninterrupted(target, distance);
	}

	/// <summary>Expression: pans to the building with that id.</summary>
	public static object gotoBuilding(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("gotoBuilding", args, new[] { "building_id" });
		return PanToEntity((string)args[0]);
	}

	/// <summary>Expression: pans to the land expansion with that id.</summary>
	public static object gotoLandExpansion(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("gotoLandExpansion", args, new[] { "expansion_id" });
		ProtoLandExpansion expansion = LandExpansionManager.Instance == null ? null : LandExpansionManager.Instance.GetLandExpansion((string)args[0]);
		if (expansion == null)
		{
			return false;
		}
		PanCameraUninterrupted(expansion.position, 0f);
		return true;
	}

	/// <summary>Expression: opens the market at the item (or the category when no item is named).</summary>
	public static object gotoMarket(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("gotoMarket", args, new[] { "category", "item_id" });
		string itemId = args[1] as string;
		Market.OpenDialog(string.IsNullOrEmpty(itemId) ? Convert.ToString(args[0]) : itemId);
		return true;
	}

	/// <summary>Expression: opens the storage that holds the player's items.</summary>
	public static object gotoInventory(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("gotoInventory", args, new[] { "item_id" });
		return SVUIManager.Instance.OpenDialogByName(kStorageDialog) != null;
	}

	/// <summary>Expression: pans to the building where the item is made.</summary>
	public static object gotoCrafting(ProtoExpressionEvalContext evalContext, object[] args)
	{
		ProtoExpression.CheckArgCount("gotoCrafting", args, new[] { "item_id" });
		ProtoInventoryItem item = SVProtoDatabase.GetDataByTypeAndId<ProtoInventoryItem>((string)args[0]);
		if (item == null)
		{
			return false;
		}
		foreach (string source in new string[] { item.millSource, item.source1, item.source2, item.source3 })
		{
			if (!string.IsNullOrEmpty(source) && PanToEntity(source))
			{
				return true;
			}
		}
		return false;
	}

	private static bool PanToEntity(string protoId)
	{
		foreach (GameObject entity in SVEntitiesManager.GetWorldEntitiesByProtoId(protoId))
		{
			PanCameraUninterrupted(entity.transform.position, 0f);
			return true;
		}
		GameObject named = FindObjectByName(protoId);
		if (named == null)
		{
			return false;
		}
		PanCameraUninterrupted(named.transform.position, 0f);
		return true;
	}
}
