using UnityEngine;

/// <summary>A tab's look: ActiveObject shows while it is the active tab, InactiveObject otherwise.</summary>
public class SVTab : MonoBehaviour
{
	public GameObject ActiveObject;

	public GameObject InactiveObject;

	private bool _isActive;

	public bool IsActive
	{
		get { return _isActive; }
		set
		{
			_isActive = value;
			if (ActiveObject != null)
			{
				ActiveObject.SetActive(value);
			}
			if (InactiveObject != null)
			{
				InactiveObject.SetActive(!value);
			}
		}
	}
}
