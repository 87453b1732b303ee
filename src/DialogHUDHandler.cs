/*
 * While the dialog exists, the HUD is dispersed and, one frame later, optionally swapped for a
 * dialog HUD prefab. On destroy, the current game state's HUD is restored and the tween is reset.
 */
using UnityEngine;
using System.Collections;

public class DialogHUDHandler : MonoBehaviour
{
	public GameObject hudPrefab;
	public bool shouldHideHUDinFTUE = false;

	// Use this for initialization
	void Start ()
	{
		HUDTween.RaiseTween(HUDTweenType.disperse);
		
		StartCoroutine(SwitchHudAndTween(hudPrefab, HUDTweenType.disperse));
	}

	IEnumerator SwitchHudAndTween(GameObject prefab, HUDTweenType tweenType)
	{
		yield return null; // skip one frame
		
		if (prefab != null)
		{
			SVUIManager.Instance.SwitchHUD(prefab);
		}
		
		HUDTween.RaiseReset(tweenType); // reset the tween so the object(s) doesn't stay popped out
	}
	
	void OnDestroy()
	{
		if (SVGameStateManager.Instance != null)
		{
			SVUIManager.Instance.SwitchHUD(SVGameStateManager.Instance.CurrentState().HudPrefab);
		}
		// This runs after the HUD swap above, so it hides the HUD that was just restored.
		if (shouldHideHUDinFTUE && FTUEManager.IsFTUEActive())
		{
			SVUIManager.Instance.CurrentHud.gameObject.SetActive(false);
		}
		HUDTween.RaiseReset(HUDTweenType.disperse);
	}
}
