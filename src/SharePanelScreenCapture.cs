using System.Collections;
using UnityEngine;

/// <summary>
/// Captures the screen for sharing when it is switched on: at the end of that frame the picture
/// is taken as ScreenshotTexture (the screen's size; nothing is rendered here, so it is blank).
/// </summary>
public class SharePanelScreenCapture : MonoBehaviour
{
	public static SharePanelScreenCapture Instance { get; private set; }

	public Texture2D ScreenshotTexture { get; private set; }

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

	private void OnEnable()
	{
		StartCoroutine(Capture());
	}

	private IEnumerator Capture()
	{
		yield return new WaitForEndOfFrame();
		ScreenshotTexture = new Texture2D(Screen.width, Screen.height);
	}
}
