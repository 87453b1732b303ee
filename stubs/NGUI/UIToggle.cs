// A small replacement of the NGUI widget library's UIToggle, written from its callers: a check box
// whose value flips on each click (the OnClick message that UICamera sends). Nothing is drawn.
using UnityEngine;

public class UIToggle : MonoBehaviour
{
	public bool value;

	void OnClick()
	{
		value = !value;
	}
}
