/*
 * Forced tutorial actions that lead the player through crop plots one at a time. The base class
 * reads param1 as the crop type and param2 as an "x,y" offset for the arrow. Start subscribes to
 * the end-of-interaction event, collects every crop plot sorted by name, then runs the handler
 * once. The handler finds the first plot in the target state, highlights it, shows an arrow and
 * locks input to tapping it. Each later end of interaction rescans, and when no plot remains the
 * action completes and unsubscribes. ForceHarvestAllPlots targets plots not InGround;
 * ForcePlantAllPlots targets InGround plots and exposes IsActive.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class CropGameActions : SVProtoActionController
{
	protected string cropType;
	protected float uiOffsetX;
	protected float uiOffsetY;

	protected List<GameObject> worldEntitiesGroup;

	public CropGameActions(SVProtoAction data) : base(data)
	{
		cropType = data.param1;
		
		string[] uiOffsets = data.param2.Split(',');

		// Fewer than two pieces sets both offsets to 0; "1.5, -2" is split and trimmed before
		// being passed to GetFloat.
		if (uiOffsets.Count() < 2)
		{
			uiOffsetX = uiOffsetY = 0;
		}
		else
		{
			uiOffsetX = GetFloat(uiOffsets[0].Trim());
			uiOffsetY = GetFloat(uiOffsets[1].Trim());
		}
	}	
}

[Preserve(AllMembers = true)]
public class ForceHarvestAllPlots : CropGameActions
{
	private GameObject highlight;
	private Material whiteDiffuseMat;
	
	public ForceHarvestAllPlots(SVProtoAction data) : base(data)
	{
	}

	public override void Start()
	{
		SeedDragController.OnEndInteractionMode += HandleOnEndInteractionMode;

		HashSet<GameObject> cropPlots = SVEntitiesManager.GetWorldEntitiesByGroupName(SeedDragController.CROP_GROUP);
		worldEntitiesGroup = new List<GameObject>();

		//insert in name order for guaranteed consistency
		if(cropPlots != null)
			worldEntitiesGroup.AddRange(cropPlots);
		// Sorting by name makes the plot order the same on every run, whatever order the set
		// returns.
		worldEntitiesGroup.Sort( (a, b) => a.name.CompareTo(b.name) );

		// Releases any forced state still held before this action locks input to a plot.
		ForcedQuestFlowState.FreeState();
		// Called directly so the first plot is chosen at once, without waiting for the event.
		HandleOnEndInteractionMode();
	}

	private void HandleOnEndInteractionMode()
	{
		bool nonPlantedPlotFound = false;
		foreach (GameObject plot in worldEntitiesGroup)
		{
			GenericCropStage stageBehavior = plot.GetComponent<GenericCropStage>();
			if (stageBehavior != null)
			{
				GenericCropState currentState = stageBehavior.CurrentState;
				if (currentState != GenericCropState.InGround)
				{
					ForceInteraction(plot.name);
					nonPlantedPlotFound = true;
					// Only one plot is forced at a time; the next one is picked when the following
					// interaction ends.
					break;
				}
			}
		}

		if (!nonPlantedPlotFound)
		{
			_isComplete = true;
			// Unsubscribing stops rescans after completion.
			SeedDragController.OnEndInteractionMode -= HandleOnEndInteractionMode;
		}
	}

	private void ForceInteraction(string goname)
	{
		GameObject plot = GameActionUtils.FindObjectByName(goname);
		
		//Create and highlight, prepping the burrow (visually)
		SeedDragController.CreatePlotHighlight(plot, out highlight, out whiteDiffuseMat);
		
		//draw an arrow on the burrow
		ShowWorldArrowAction.showArrow(goname, 0.0f, 0.0f, uiOffsetX, uiOffsetY, "tapxl");
		
		//lock it down!
		ForcedQuestFlowState state = null;
		state = ForcedQuestFlowState.activateState();
		// Restricts input to a "tap" on this named object until the callback frees the state.
		state.forcePhase("tap", goname, 0);
		
		//give feedback on tap
		ForcedQuestFlowState.callback = OnInteractDelegate;
	}

	public void OnInteractDelegate()
	{
		// Frees the input lock, then removes the arrow, highlight and material created in
		// ForceInteraction.
		ForcedQuestFlowState.FreeState();
		BouncyArrow.RemoveArrow();

		if (highlight != null)
		{
			GameObject.Destroy(highlight);
		}
		if (whiteDiffuseMat != null)
		{
			GameObject.Destroy(whiteDiffuseMat);
		}
	}
}

[Preserve(AllMembers = true)]
public class ForcePlantAllPlots : CropGameActions
{
	/// <summary>
	/// Static, so it is shared by every instance; it is true from Start until CompleteAction runs.
	/// </summary>
	private static bool _isActive;
	private GameObject highlight;
	private Material whiteDiffuseMat;
	
	public ForcePlantAllPlots(SVProtoAction data) : base(data)
	{
	}
	
	public static bool IsActive
	{
		get { return _isActive; }
	}
	
	public override void Start()
	{
		SeedDragController.OnEndInteractionMode += HandleOnEndInteractionMode;

		HashSet<GameObject> cropPlots = SVEntitiesManager.GetWorldEntitiesByGroupName(SeedDragController.CROP_GROUP);
		worldEntitiesGroup = new List<GameObject>();

		//insert in name order for guaranteed consistency
		if(cropPlots != null)
			worldEntitiesGroup.AddRange(cropPlots);
		worldEntitiesGroup.Sort( (a, b) => a.name.CompareTo(b.name) );

		ForcedQuestFlowState.FreeState();
		_isActive = true;
		HandleOnEndInteractionMode();
	}

	private void HandleOnEndInteractionMode()
	{
		bool emptyPlotFound = false;
		foreach (GameObject plot in worldEntitiesGroup)
		{
			GenericCropStage stageBehavior = plot.GetComponent<GenericCropStage>();
			if (stageBehavior != null)
			{
				GenericCropState currentState = stageBehavior.CurrentState;
				if (currentState == GenericCropState.InGround)
				{
					ForceInteraction(plot.name);
					emptyPlotFound = true;
					break;
				}
			}
		}

		if (!emptyPlotFound)
		{
			CompleteAction();
		}
	}

	/// <summary>
	/// Marks the action done, clears IsActive and stops listening for further interaction ends.
	/// </summary>
	private void CompleteAction()
	{
		_isComplete = true;
		_isActive = false;
		SeedDragController.OnEndInteractionMode -= HandleOnEndInteractionMode;
	}

	private void ForceInteraction(string goname)
	{
		GameObject plot = GameActionUtils.FindObjectByName(goname);

		//Create and highlight, prepping the burrow (visually)
		SeedDragController.CreatePlotHighlight(plot, out highlight, out whiteDiffuseMat);

		//draw an arrow on the burrow
		ShowWorldArrowAction.showArrow(goname, 0.0f, 0.0f, uiOffsetX, uiOffsetY, "tapxl");

		//lock it down!
		ForcedQuestFlowState state = null;
		state = ForcedQuestFlowState.activateState();
		state.forcePhase("tap", goname, 0);

		//give feedback on tap
		ForcedQuestFlowState.callback = OnInteractDelegate;
	}

	public void OnInteractDelegate()
	{
		ForcedQuestFlowState.FreeState();
		BouncyArrow.RemoveArrow();

		if (highlight != null)
		{
			GameObject.Destroy(highlight);
		}
		if (whiteDiffuseMat != null)
		{
			GameObject.Destroy(whiteDiffuseMat);
		}
	}
}
