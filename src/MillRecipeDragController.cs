using UnityEngine;

/// <summary>
/// Runs the drag mode in which the player drags items from the window of a mill's recipes onto the map.
/// EnterInteractionMode opens the window for a mill with one MillRecipeCell (made from the window's
/// inactive template) a recipe; EndInteractionMode closes it and raises OnEndInteractionMode, which
/// the drag tools hear.
/// </summary>
public class MillRecipeDragController : DragInteractionController<MillRecipeDragController>
{
	public void EnterInteractionMode(GameObject target)
	{
		CurrentTarget = target;
		MillStage mill = target.GetComponent<MillStage>();
		Transform template = SeedWindow == null ? null : SeedWindow.transform.Find("CellTemplate");
		UIGrid grid = SeedWindow == null ? null : SeedWindow.GetComponentInChildren<UIGrid>(true);
		if (mill == null || mill.ProtoData == null || template == null || grid == null)
		{
			return;
		}
		NGUITools.DestroyChildren(grid.transform);
		SeedWindow.SetActive(true);
		foreach (ProtoMillRecipe recipe in mill.ProtoData.recipeList)
		{
			string feedId = recipe.costs[0].Key;
			GameObject cell = NGUITools.AddChild(grid.gameObject, template.gameObject);
			cell.SetActive(true);
			MillRecipeCell recipeCell = cell.GetComponent<MillRecipeCell>();
			recipeCell.Initialize(null, feedId, recipe);
			// The dragged feed floats beside the window, so closing the window leaves it be.
			cell.GetComponentInChildren<CritterHabitatFeedTool>().Setup(feedId, recipeCell, SeedWindow.transform, target, false);
		}
		grid.Reposition();
	}
}
