/*
 * Shows or hides a named scene object while this component is enabled and reverses it when
 * disabled, caching the object once found.
 */
using UnityEngine;

public class WorldObjectToggler : MonoBehaviour
{
	public string objectName;
	public bool disableObject = false;
	private GameObject _obj = null;
	
	public WorldObjectToggler()
	{
	}
	
	void OnEnable()
	{
		if (_obj == null)
		{
			// find the event target
			_obj = GameActionUtils.FindObjectByName(objectName);
		}
		if (_obj != null)
		{
			_obj.SetActive(!disableObject);
		}
	}

	void OnDisable()
	{
		if (_obj != null)
		{
			_obj.SetActive(disableObject);
		}
	}
}
