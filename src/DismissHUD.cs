/*
 * Disperses the HUD on Start and resets it on destroy.
 */
using UnityEngine;

public class DismissHUD : MonoBehaviour
{
	
	void Start()
	{
		HUDTween.RaiseTween(HUDTweenType.disperse);
	}
	
	void OnDestroy()
	{
		HUDTween.RaiseReset(HUDTweenType.disperse);
	}
}
