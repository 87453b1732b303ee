using UnityEngine;

/// <summary>
/// A grid cell that answers touches: the UI's press and click messages reach OnPress and OnClick;
/// OnHeld is the cell's answer to a long hold.
/// </summary>
public class SVTouchGridCell : MonoBehaviour
{
	public virtual void OnPress(bool press)
	{
	}

	public virtual void OnHeld()
	{
	}

	public virtual void OnClick()
	{
	}
}
