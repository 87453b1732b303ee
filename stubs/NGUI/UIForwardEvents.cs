// A small replacement of the NGUI widget library's UIForwardEvents, written from its callers: passes
// the press, click and drag messages that its object receives on to another object.
using UnityEngine;

public class UIForwardEvents : MonoBehaviour
{
	public GameObject target;
	public bool onPress;
	public bool onClick;
	public bool onDrag;

	void OnPress(bool isPressed)
	{
		if (onPress && target != null) target.SendMessage("OnPress", isPressed, SendMessageOptions.DontRequireReceiver);
	}

	void OnClick()
	{
		if (onClick && target != null) target.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
	}

	void OnDrag(Vector2 delta)
	{
		if (onDrag && target != null) target.SendMessage("OnDrag", delta, SendMessageOptions.DontRequireReceiver);
	}
}
