/*
 * Shows a scrollable grid of pin cells and a description of the chosen pin. Start looks up each
 * name in PowerPins in the proto database, builds one cell per name, disperses the HUD tweens and
 * listens for panel snaps. A pin becomes selected either by tapping its cell (cell_Click) or by
 * snapping the panel onto it (SnapCallback), and both paths end in SetDescription. The static
 * goBack flag decides in OnRestore whether the dialog comes back and rebuilds itself or closes.
 */
using Legacy.Wellezo.Zdk.ZLocalization;
using System.Collections.Generic;
using UnityEngine;

public class LighthouseMerchantHelpDialog : MonoBehaviour
{

	public UIScrollView draggablePanel;
	public UIGrid itemGrid;
	public UILabel DescriptionLabel;
	public GameObject CellPrefab;

	public SVSnappedPanel snappedPanel;
	private LighthouseMerchantHelpCell oldSelectedCell;

	[HideInInspector]
	public static bool goBack = false;

	public string PlaceholderPinIcon;
	public string[] PowerPins;
	/// <summary>
	/// Holds only the names that have a database entry; names without one fall back to icon and
	/// localization rules in AddPowerPinCell and SetDescription.
	/// </summary>
	Dictionary<string, ProtoInventoryItem> PowerPinInfo = new Dictionary<string, ProtoInventoryItem>();

	private void Awake()
	{
	}

	// Use this for initialization
	private void Start()
	{
		StatManager.Instance.TrackCount("hud_clicks", "motd", "Help-LighthouseShipping", "view", null, null, 1);

		// This must run before Populate, because AddPowerPinCell reads PowerPinInfo. PowerPins
		// must hold no duplicates, since Dictionary.Add throws on a repeated key.
		foreach(string pinname in PowerPins)
		{
			ProtoInventoryItem pinData = SVProtoDatabase.GetDataByTypeAndId<ProtoInventoryItem>(pinname);
			if(pinData != null)
			{
				PowerPinInfo.Add(pinname, pinData);
			}
		}

		Populate();
		HUDTween.RaiseTween(HUDTweenType.disperse, null, 0.5f);
		HUDTween.MomentarilyPreventOtherTweens = true;
		// OnDestroy removes this handler and clears MomentarilyPreventOtherTweens, so the two stay
		// paired.
		SVEngineNotifications.PanelSnapped += SnapCallback;
	}

	private void OnDestroy()
	{
		HUDTween.MomentarilyPreventOtherTweens = false;
		SVEngineNotifications.PanelSnapped -= SnapCallback;
	}

	public void Populate() {
		while (itemGrid.transform.childCount > 0) {
			var child = itemGrid.transform.GetChild (0);
			// Detaching first lowers childCount at once, so the loop ends even though Unity
			// destroys objects only at the end of the frame.
			child.parent = null;
			NGUITools.Destroy (child.gameObject);
		}

		foreach(string pinname in PowerPins)
		{
			AddPowerPinCell(pinname);
		}
		
		// The grid is laid out before the scroll view resets, so the reset uses the new cells'
		// bounds.
		itemGrid.Reposition();
		draggablePanel.ResetPosition();
	}

	private void AddPowerPinCell(string name) {
		var go = NGUITools.AddChild(itemGrid.gameObject, CellPrefab);
		var cell = go.GetComponent<LighthouseMerchantHelpCell>();

		string icon = string.Empty;
		ProtoInventoryItem pinInfo = null;
		if(!PowerPinInfo.TryGetValue(name, out pinInfo))
		{
			// Set to placeholder icon if can't find DB entry (should only happen for placeholders).
			if(name == "PlaceholderPin_01")
			{
				icon = PlaceholderPinIcon;
			}
			else
			{
				// Without a database entry, the pin name itself is used as the sprite name.
				icon = name;
			}
		}
		else
		{
			icon = pinInfo.Icon;
		}
		
		cell.SetIcon(name, icon);
		cell.Click += cell_Click;
		cell.SetSelectedEffects(false, 0.05f);
	}

	/// <summary>
	/// Does all the nice color changes and tap-absorbs when a panel gets snapped.
	/// </summary>
	/// <param name="panel">Panel.</param>
	/// <param name="gameObject">Game object.</param>
	private void SnapCallback(GameObject panel, GameObject gameObject)
	{
		// This is panel agnostic, so we have to check to make sure
		// this is the panel we're interested in
		if (panel == snappedPanel.Panel)
		{
			// PanelSnapped is shared by every snapped panel. Cells are compared so that effects
			// run only when the selection really changes. If nothing is selected, the old cell is
			// dimmed and the description is left as it was.
			LighthouseMerchantHelpCell newSelectedCell = snappedPanel.SelectedItem != null ? snappedPanel.SelectedItem.GetComponent<LighthouseMerchantHelpCell>() : null;
			if (oldSelectedCell != newSelectedCell)
			{
				if (oldSelectedCell)
				{
					oldSelectedCell.SetSelectedEffects(false, 0.25f);
				}
				if (newSelectedCell)
				{
					newSelectedCell.SetSelectedEffects(true, 0.25f);
					SetDescription(newSelectedCell.PinName);
				}
				oldSelectedCell = newSelectedCell;
			}
		}
	}

	private void SetTapOutside(bool enabled)
	{
		SVDialog dialog = GetComponent<SVDialog>();
		if (dialog == null) return;
		
		GameObject dialogScrim = dialog.dialogScrim;
		if (dialogScrim == null) return;
		
		SVDismissDialogOnTap scrimTap = dialogScrim.GetComponent<SVDismissDialogOnTap>();
		if (scrimTap != null)
		{
			// When enabled is true, a tap on the scrim dismisses this dialog. When it is false,
			// the scrim has no dialog to dismiss. Each missing lookup makes the method return
			// quietly.
			scrimTap.Dialog = enabled ? gameObject : null;
		}
	}
	
	private void OnDialogClosing() {
		StatManager.Instance.TrackCount("hud_clicks", "motd", "Help-LighthouseShipping", "close", null, null, 1);
		// Removes the click handlers that AddPowerPinCell added, one from each cell still in the
		// grid.
		var cells = itemGrid.gameObject.GetComponentsInChildren<LighthouseMerchantHelpCell>();
		foreach (var cell in cells) {
			cell.Click -= cell_Click;
		}
	}

	private void cell_Click(LighthouseMerchantHelpCell sender)
	{
		if(snappedPanel != null && gameObject.activeSelf == true)
		{
			if (snappedPanel.SelectedItem != sender.transform )
			{
				snappedPanel.SelectedItem = sender.transform;
			}
			
			SetTapOutside(false);
			goBack = false;

			// The description is set here at once, as well as through SnapCallback when the panel
			// snaps.
			SetDescription(sender.PinName);
		}
	}
	
	private void SetDescription(string name)
	{
		if(DescriptionLabel != null)
		{
			string decorationDescription = string.Empty;
			ProtoInventoryItem pinInfo = null;
			if(!PowerPinInfo.TryGetValue(name, out pinInfo))
			{
				// A name not in the database uses the localized key name + "_description", for
				// example "PlaceholderPin_01_description".
				decorationDescription = ZLoc.T("Item", name + "_description");
			}
			else
			{
				decorationDescription = pinInfo.GetItemName() + ":\n" + pinInfo.GetItemDescription();
			}
			
			DescriptionLabel.text = decorationDescription;
		}
	}
	
	public void OnRestore() {
		// Unity's overloaded == treats a destroyed component as null, so a restore after
		// destruction does nothing.
		if (this == null || gameObject == null) {
			return;
		}

		if (goBack) {
			gameObject.SetActive (true);
			SetTapOutside(true);
			Populate ();
		} else {
			SVUIManager.Instance.CloseDialog (gameObject, false);
		}
	}
}
