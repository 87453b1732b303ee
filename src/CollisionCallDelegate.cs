using UnityEngine;

/// <summary>
/// Calls back when another collider enters this object's trigger: OnActivateMethod, set by the
/// view that owns it, is given this component.
/// </summary>
public class CollisionCallDelegate : MonoBehaviour
{
	public delegate void OnActivate(CollisionCallDelegate dispatchingComponent);

	public OnActivate OnActivateMethod;

	private void OnTriggerEnter(Collider other)
	{
		if (enabled && OnActivateMethod != null)
		{
			OnActivateMethod(this);
		}
	}
}
