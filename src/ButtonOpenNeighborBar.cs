using UnityEngine;

/// <summary>
/// The HUD button that shows or hides the neighbour bar. SimulateClick does what a tap does.
/// </summary>
public class ButtonOpenNeighborBar : SVButtonAction
{
	public static ButtonOpenNeighborBar Instance { get; private set; }

	public GameObject neighborBar;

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

	public void SimulateClick()
	{
		PerformAction();
	}

	protected override void PerformAction()
	{
		base.PerformAction();
		if (neighborBar != null)
		{
			neighborBar.SetActive(!neighborBar.activeSelf);
		}
	}
}
