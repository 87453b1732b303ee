using System;
using UnityEngine;

/// <summary>
/// A small menu of buttons shown next to the control that opened it. Buttons are copies of
/// ButtonPrefab laid out by Grid; a tap on one runs its action and closes the menu, as does a tap
/// anywhere else on the UI.
/// </summary>
public class SVContextMenu : MonoBehaviour
{
	/// <summary>Where the menu lies against its anchor.</summary>
	public enum AnchorPosition
	{
		/// <summary>Below and to the right of the anchor.</summary>
		BelowRight,
		/// <summary>Centred on the anchor.</summary>
		Center,
		/// <summary>Centred on the anchor across, and on the middle of its parent up and down.</summary>
		MiddleCenter
	}

	public UIGrid Grid;

	public GameObject ButtonPrefab;

	/// <summary>Adds a button with label that runs action.</summary>
	public GameObject AddButton(string label, Action action)
	{
		if (Grid == null || ButtonPrefab == null)
		{
			return null;
		}
		GameObject button = NGUITools.AddChild(Grid.gameObject, ButtonPrefab);
		UILabel text = button.GetComponentInChildren<UILabel>();
		if (text != null)
		{
			text.text = label;
		}
		SVButtonCallDelegate call = button.GetComponent<SVButtonCallDelegate>();
		if (call == null)
		{
			call = button.AddComponent<SVButtonCallDelegate>();
		}
		call.OnActivateMethod = delegate
		{
			if (action != null)
			{
				action();
			}
			Close();
		};
		return button;
	}

	/// <summary>Lays the buttons out and places the menu against anchor.</summary>
	public void Show(Transform anchor, AnchorPosition position = AnchorPosition.BelowRight)
	{
		if (Grid != null)
		{
			Grid.Reposition();
		}
		if (anchor != null)
		{
			Transform t = transform;
			Vector3 local = t.parent != null ? t.parent.InverseTransformPoint(anchor.position) : anchor.position;
			Bounds b = NGUIMath.CalculateRelativeWidgetBounds(t, t);
			Vector3 shift = position == AnchorPosition.BelowRight ? new Vector3(-b.min.x, -b.max.y, 0f) : new Vector3(-b.center.x, -b.center.y, 0f);
			if (position == AnchorPosition.MiddleCenter)
			{
				local.y = 0f;
			}
			t.localPosition = new Vector3(local.x + shift.x, local.y + shift.y, t.localPosition.z);
		}
		gameObject.SetActive(true);
		GenericTouchListener.Instance.OnClick += OnAnyClick;
	}

	private void OnAnyClick(GameObject go)
	{
		for (Transform t = go != null ? go.transform : null; t != null; t = t.parent)
		{
			if (t == transform)
			{
				return;
			}
		}
		Close();
	}

	public void Close()
	{
		GenericTouchListener.Instance.OnClick -= OnAnyClick;
		if (this != null)
		{
			Destroy(gameObject);
		}
	}

	private void OnDestroy()
	{
		GenericTouchListener.Instance.OnClick -= OnAnyClick;
	}
}
