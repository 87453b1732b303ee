using UnityEngine;

/// <summary>
/// Runs the drag mode in which the player drags seeds (or the harvest tool) from the seed window
/// onto crop plots. EnterInteractionMode opens the window for a plot; EndInteractionMode closes it
/// and raises OnEndInteractionMode, which the drag tools and quest steps hear.
/// </summary>
public class SeedDragController : DragInteractionController<SeedDragController>
{
	public enum SeedDragToolTypes
	{
		SEED,
		HARVEST
	}

	/// <summary>The entity group of the crop plots.</summary>
	public const string CROP_GROUP = "crops";

	public GameObject HarvestWindow;

	public SeedDragToolTypes CurrentTool { get; private set; }

	/// <summary>Opens the seed window (or the harvest tool's) for the plot target.</summary>
	public void EnterInteractionMode(GameObject target, SeedDragToolTypes tool)
	{
		CurrentTarget = target;
		CurrentTool = tool;
		if (SeedWindow != null)
		{
			SeedWindow.SetActive(tool == SeedDragToolTypes.SEED);
		}
		if (HarvestWindow != null)
		{
			HarvestWindow.SetActive(tool == SeedDragToolTypes.HARVEST);
		}
	}

	public override void HideSeedWindow()
	{
		base.HideSeedWindow();
		if (HarvestWindow != null)
		{
			HarvestWindow.SetActive(false);
		}
	}

	/// <summary>
	/// Lays a white copy of the plot's mesh over it to mark it; the caller destroys both the
	/// highlight and its material when done.
	/// </summary>
	public static void CreatePlotHighlight(GameObject plot, out GameObject highlight, out Material whiteDiffuseMat)
	{
		highlight = null;
		whiteDiffuseMat = null;
		if (plot == null)
		{
			return;
		}
		whiteDiffuseMat = new Material(Shader.Find("Diffuse"));
		whiteDiffuseMat.SetColor("_Color", Color.white);
		highlight = new GameObject(plot.name + "_Highlight");
		highlight.transform.parent = plot.transform;
		highlight.transform.localPosition = Vector3.zero;
		highlight.transform.localRotation = Quaternion.identity;
		highlight.transform.localScale = Vector3.one;
		MeshFilter source = plot.GetComponentInChildren<MeshFilter>();
		if (source != null)
		{
			MeshFilter filter = highlight.AddComponent<MeshFilter>();
			filter.sharedMesh = source.sharedMesh;
		}
		MeshRenderer renderer = highlight.AddComponent<MeshRenderer>();
		renderer.sharedMaterials = new Material[] { whiteDiffuseMat };
	}
}
