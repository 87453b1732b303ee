using UnityEngine;

/// <summary>
/// Passes the events of a baked animation to the object it sits on: each event calls the named
/// function on the object's components.
/// </summary>
public class EventComponent : MonoBehaviour
{
	public void FireEvent(FVAnimationEvent ev)
	{
		if (ev == null || string.IsNullOrEmpty(ev.functionName))
		{
			return;
		}
		gameObject.SendMessage(ev.functionName, ev.stringParameter, SendMessageOptions.DontRequireReceiver);
	}
}
