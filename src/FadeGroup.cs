using UnityEngine;

/// <summary>
/// Fades a whole group of widgets at once: setting Alpha sets the alpha of every widget under
/// this object.
/// </summary>
public class FadeGroup : MonoBehaviour
{
	private float _alpha = 1f;

	public float Alpha
	{
		get { return _alpha; }
		set
		{
			_alpha = Mathf.Clamp01(value);
			foreach (UIWidget widget in GetComponentsInChildren<UIWidget>(true))
			{
				widget.alpha = _alpha;
			}
		}
	}
}
