// A small replacement of the NGUI widget library's UISlider, written from its callers: a bar that
// holds a value from 0 to 1. Nothing is drawn.
using UnityEngine;

public class UISlider : MonoBehaviour
{
	float mValue = 1f;

	public float value
	{
		get { return mValue; }
		set { mValue = Mathf.Clamp01(value); }
	}
}
