// A small replacement of the NGUI widget library's UIRoot, written from its callers: the top of the UI
// tree, which sets how many UI units the screen is high.
using UnityEngine;

public class UIRoot : MonoBehaviour
{
	public enum Scaling
	{
		PixelPerfect,
		FixedSize
	}

	public Scaling scalingStyle = Scaling.FixedSize;
	public int manualHeight = 720;
	public int minimumHeight = 320;
	public int maximumHeight = 1536;

	/// <summary>The UI's height in units: manualHeight, or the screen's height within the limits.</summary>
	public int activeHeight
	{
		get
		{
			if (scalingStyle == Scaling.FixedSize) return manualHeight;
			return Mathf.Clamp(Screen.height, minimumHeight, maximumHeight);
		}
	}
}
