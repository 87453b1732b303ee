/*
 * Flag picker for creating a beach club. On setup it reads the current flag number out of the
 * parent's icon name and builds the list of selectable flag numbers. On confirmation it hands a
 * rebuilt icon name back to the parent and closes itself. After SelectedIndex changes,
 * NotifyChildrenSelectedFlagChanged tells the cells to refresh their selection state.
 */
using UnityEngine;
using Legacy.Wellezo.Zdk.ZLocalization;

public class BeachClubSelectFlagDialog : ViewModelBase
{
	private BeachClubCreateContents _parentViewModel;

	private const int kNumFlags = 24;
	private int _selectedIndex = 0;
	private int[] indices;

	public int SelectedIndex
	{
		get { return _selectedIndex; }
		set { _selectedIndex = value; }
	}

	public override void Initialize(ViewModelBase parent, params object[] models)
	{
		base.Initialize(parent, models);

		// Without a BeachClubCreateContents parent there is nothing to report the choice to, so
		// the dialog closes at once and indices stays null.
		_parentViewModel = parent as BeachClubCreateContents;
		if (_parentViewModel == null)
		{
			CloseDialog();
			return;
		}

		// For a name built by ChooseIndex, such as "alliancesFlag_07_maxi" (21 characters), the
		// two characters starting at position 14 are "07", which parses to 7. If parsing fails,
		// TryParse leaves _selectedIndex at 0.
		if (!string.IsNullOrEmpty(_parentViewModel.FlagIconName) && _parentViewModel.FlagIconName.Length > 16)
		{
			// Index is assumed to be between the 14th and 15th index
			int.TryParse(_parentViewModel.FlagIconName.Substring(14,2), out _selectedIndex);
		}

		// Flag numbers run from 1 to kNumFlags, so with 24 flags the array holds 1 through 24.
		indices = new int[kNumFlags];
		for (int i = 0; i < kNumFlags; ++i) 
		{
			indices[i] = i + 1;
		}
	}

	private void CloseDialog()
	{
		SVDialog dialog = GetComponent<SVDialog>();
		if (dialog != null)
		{
			dialog.CloseDialog();
		}
	}

	public void NotifyChildrenSelectedFlagChanged()
	{
		// Inactive cells are included, so hidden cells also pick up the new selection.
		BeachClubSelectFlagCell[] children = GetComponentsInChildren<BeachClubSelectFlagCell>(true);
		if (children != null) {
			for (int i = 0; i < children.Length; i++) {
				children [i].NotifyPropertyChanged ("IsSelected");
			}
		}
	}

	public void ChooseIndex()
	{
		// The {0:00} format pads to two digits, so index 7 becomes "alliancesFlag_07_maxi", the
		// same layout that Initialize parses.
		_parentViewModel.OnSetGuildIcon (string.Format ("alliancesFlag_{0:00}_maxi", _selectedIndex));
		CloseDialog ();
	}

	public int[] GetIconIndices
	{
		get { return indices; }
	}
	
}
