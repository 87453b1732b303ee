using UnityEngine;

/// <summary>
/// A button that calls back on click: OnActivateMethod (set by the view that owns the button) and
/// every handler added to Clicked, each given this button.
/// </summary>
public class SVButtonCallDelegate : SVButtonAction
{
	public delegate void OnActivate(SVButtonCallDelegate dispatchingComponent);

	public OnActivate OnActivateMethod;

	public event OnActivate Clicked;

	protected override void PerformAction()
	{
		base.PerformAction();
		if (OnActivateMethod != null)
		{
			OnActivateMethod(this);
		}
		if (Clicked != null)
		{
			Clicked(this);
		}
	}
}
