// A small replacement of the NGUI widget library's TweenAlpha, written from its callers: fades the
// widgets of an object from their alpha to another over a time, frame by frame, then switches off.
using UnityEngine;

public class TweenAlpha : MonoBehaviour
{
	public float from = 1f;
	public float to = 1f;
	public float duration = 1f;

	float mElapsed;

	/// <summary>The alpha of the object's own widget, or of its first widget below.</summary>
	public float value
	{
		get
		{
			UIWidget w = GetComponent<UIWidget>();
			if (w == null) w = GetComponentInChildren<UIWidget>();
			return w != null ? w.alpha : 1f;
		}
		set
		{
			foreach (UIWidget w in GetComponentsInChildren<UIWidget>(true)) w.alpha = value;
		}
	}

	void Update()
	{
		mElapsed += Time.deltaTime;
		float factor = duration > 0f ? Mathf.Clamp01(mElapsed / duration) : 1f;
		value = Mathf.Lerp(from, to, factor);
		if (factor >= 1f) enabled = false;
	}

	/// <summary>Starts fading go's widgets from their present alpha to alpha over duration seconds.</summary>
	public static TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		TweenAlpha tween = go.GetComponent<TweenAlpha>();
		if (tween == null) tween = go.AddComponent<TweenAlpha>();
		tween.from = tween.value;
		tween.to = alpha;
		tween.duration = duration;
		tween.mElapsed = 0f;
		if (duration <= 0f)
		{
			tween.value = alpha;
			tween.enabled = false;
		}
		else tween.enabled = true;
		return tween;
	}
}
