using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A tooltip: a copy of its prefab shown over a target object with a text. It follows the target
/// at offset (in the target's space); with autoDismiss any tap on the UI hides it. Hiding or
/// destroying removes it.
/// </summary>
public class SVTooltip : MonoBehaviour
{
	private static readonly List<SVTooltip> _shown = new List<SVTooltip>();

	public UILabel TextLabel;

	public Vector3 offset;

	public bool autoDismiss = true;

	protected GameObject _target;

	public string Text
	{
		get { return TextLabel != null ? TextLabel.text : string.Empty; }
		set
		{
			if (TextLabel != null)
			{
				TextLabel.text = value ?? string.Empty;
			}
		}
	}

	/// <summary>A tooltip from prefab with text over target, placed on the UI.</summary>
	public static SVTooltip AddTooltip(GameObject target, GameObject prefab, string text)
	{
		if (target == null || prefab == null || SVUIManager.Instance == null)
		{
			return null;
		}
		GameObject go = SVUIManager.Instance.CreateUIElement(prefab);
		SVTooltip tooltip = go.GetComponent<SVTooltip>();
		if (tooltip == null)
		{
			tooltip = go.AddComponent<SVTooltip>();
		}
		tooltip._target = target;
		tooltip.Text = text;
		tooltip.Follow();
		return tooltip;
	}

	public static void DismissAllTooltips()
	{
		foreach (SVTooltip tooltip in _shown.ToArray())
		{
			if (tooltip != null)
			{
				tooltip.Hide();
			}
		}
	}

	/// <summary>The world-space bounds of the widgets of go.</summary>
	public static Bounds Get2DBounds(GameObject go)
	{
		Transform t = go.transform;
		Bounds local = NGUIMath.CalculateRelativeWidgetBounds(t, t);
		Vector3 scale = t.lossyScale;
		Vector3 size = new Vector3(local.size.x * Mathf.Abs(scale.x), local.size.y * Mathf.Abs(scale.y), local.size.z * Mathf.Abs(scale.z));
		return new Bounds(t.TransformPoint(local.center), size);
	}

	/// <summary>Moves go so that bounds (world space) lies on the screen of the camera of go's layer.</summary>
	public static void RepositionToInBounds(GameObject go, Bounds bounds)
	{
		Camera cam = NGUITools.FindCameraForLayer(go.layer);
		if (cam == null)
		{
			return;
		}
		Vector3 min = cam.WorldToViewportPoint(bounds.min);
		Vector3 max = cam.WorldToViewportPoint(bounds.max);
		float dx = min.x < 0f ? -min.x : (max.x > 1f ? 1f - max.x : 0f);
		float dy = min.y < 0f ? -min.y : (max.y > 1f ? 1f - max.y : 0f);
		if (dx == 0f && dy == 0f)
		{
			return;
		}
		float depth = cam.WorldToViewportPoint(bounds.center).z;
		Vector3 shift = cam.ViewportToWorldPoint(new Vector3(0.5f + dx, 0.5f + dy, depth)) - cam.ViewportToWorldPoint(new Vector3(0.5f, 0.5f, depth));
		go.transform.position = go.transform.position + shift;
	}

	protected virtual void OnEnable()
	{
		_shown.Add(this);
		GenericTouchListener.Instance.OnClick += OnAnyClick;
	}

	protected virtual void OnDisable()
	{
		_shown.Remove(this);
		GenericTouchListener.Instance.OnClick -= OnAnyClick;
	}

	private void OnAnyClick(GameObject go)
	{
		if (autoDismiss)
		{
			Hide();
		}
	}

	private void LateUpdate()
	{
		if (_target == null)
		{
			Destroy();
			return;
		}
		Follow();
	}

	private void Follow()
	{
		if (_target != null)
		{
			transform.position = _target.transform.TransformPoint(offset);
		}
	}

	public void Hide()
	{
		if (this != null)
		{
			gameObject.SetActive(false);
			Destroy(gameObject);
		}
	}

	public void Destroy()
	{
		if (this != null)
		{
			_shown.Remove(this);
			DestroyImmediate(gameObject);
		}
	}
}
