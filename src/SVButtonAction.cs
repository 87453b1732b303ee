using UnityEngine;

/// <summary>
/// The base of the game's buttons: a click on the object (the OnClick message of the UI) performs
/// the button's action while the component is enabled.
/// </summary>
public class SVButtonAction : MonoBehaviour
{
	private void OnClick()
	{
		if (enabled)
		{
			PerformAction();
		}
	}

	protected virtual void PerformAction()
	{
	}
}
