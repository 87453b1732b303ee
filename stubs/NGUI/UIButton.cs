// A small replacement of the NGUI widget library's UIButton, written from its callers: a button that
// can be switched off. As in NGUI, switching it off switches off its collider, so taps stop reaching
// it; without a collider the button keeps the switch itself. A click (the OnClick message that UICamera
// sends) runs the calls of its onClick list while it is on.
using System.Collections.Generic;
using UnityEngine;

public class UIButton : MonoBehaviour
{
	public List<EventDelegate> onClick = new List<EventDelegate>();

	bool mEnabled = true;

	public bool isEnabled
	{
		get
		{
			if (!enabled) return false;
			Collider col = GetComponent<Collider>();
			return col != null ? col.enabled : mEnabled;
		}
		set
		{
			mEnabled = value;
			Collider col = GetComponent<Collider>();
			if (col != null) col.enabled = value;
		}
	}

	void OnClick()
	{
		if (isEnabled) EventDelegate.Execute(onClick);
	}
}
