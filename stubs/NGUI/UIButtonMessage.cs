// A small replacement of the NGUI widget library's UIButtonMessage, written from its callers: when its
// object is clicked it sends the message functionName (with the clicked object) to target, or to its
// own object when target is unset.
using UnityEngine;

public class UIButtonMessage : MonoBehaviour
{
	public GameObject target;
	public string functionName;

	void OnClick()
	{
		if (enabled) Send();
	}

	protected virtual void Send()
	{
		if (string.IsNullOrEmpty(functionName)) return;
		GameObject receiver = target != null ? target : gameObject;
		receiver.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
	}
}
