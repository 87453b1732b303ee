/*
 * Forwards each press as true and each release as false to OnHeldMethod.
 */
using UnityEngine;

public class ButtonHeld : MonoBehaviour 
{
	public delegate void SetHeld(bool held);
	public SetHeld OnHeldMethod;
	
	void OnPress(bool pressed) 
	{
		if (OnHeldMethod != null)
			OnHeldMethod(pressed);
	}
}
