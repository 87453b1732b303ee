/// <summary>
/// This is a general class that will catch OnClick and OnTouch events and
/// raise them to listeners, since click and OnPress events are limited to the same game object.
/// </summary>
using UnityEngine;

/// <summary>
/// Lazily created singleton; building it replaces UICamera.onClick and onDrag, so any handler
/// assigned there before is lost.
/// </summary>
public class GenericTouchListener
{
	private static GenericTouchListener _instance= null;
	
	private GenericTouchListener ()
	{
		//The NGUI event system allows only one event listener, we have to specialize to one type in this case clicks
		//and people listen to Instance.OnClick rather than UICamera.onClick
		UICamera.onClick = HandleClick;
		// Anything else that later assigns UICamera.onDrag or onClick cuts this relay off.
		UICamera.onDrag =  HandleDrag;
	}
	
	public static GenericTouchListener Instance
	{
	    get 
		{
	        if (_instance == null) 
			{
				_instance = new GenericTouchListener();
	        }
	        return _instance;
	    }
	}
	
	public event UICamera.VoidDelegate OnClick;
	public event UICamera.VectorDelegate OnDrag;
	
	/// <summary>
	/// Handle Objects being clicked.
	/// </summary>
	private void HandleClick(GameObject go)
	{
		if (OnClick != null)
		{
			OnClick(go);
		}
	}
	
	/// <summary>
	/// Handle Objects being dragged.
	/// </summary>
	private void HandleDrag(GameObject go, Vector2 delta)
	{
		if (OnDrag != null)
		{
			OnDrag(go, delta);
		}
	}
}
