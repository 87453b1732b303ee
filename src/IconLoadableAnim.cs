/*
 * Shows a sprite icon on a flipping card, with an optional background object. Update hides the
 * icon while the card is turned about 180 degrees on Y and shows it otherwise, unless RemoveIcon
 * was called. AddIcon loads a new sprite and clears that removed state. The chosen background
 * object follows the icon's position every frame.
 */
using UnityEngine;


public class IconLoadableAnim : MonoBehaviour
{
	public UISprite			iconLocation;
	
	public GameObject[]		bgObjects;
	
	private GameObject		_bgObject;
	
	private bool _iconRemoved;
	
	public enum BackgroundObjects
	{
		StarBurst_Blue = 0,
		StarBurst_Orange = 1,
		None = 2
	}
	
	void Start()
	{
		// MeshFilter and MeshRenderer are stripped from the icon object, and every background
		// object starts hidden.
		MeshFilter filter = iconLocation.GetComponent<MeshFilter>();
		if(filter)
		{
			Destroy(filter);
		}
		
		MeshRenderer renderer = iconLocation.GetComponent<MeshRenderer>();
		if(renderer)
		{
			Destroy(renderer);
		}
		
		foreach(GameObject obj in bgObjects)
		{
			obj.SetActive(false);
		}
	}
	
	void Update()
	{
		// The icon is hidden only strictly between 179 and 181 degrees of Y rotation.
		if( iconLocation.gameObject.transform.rotation.eulerAngles.y > 179f && iconLocation.gameObject.transform.rotation.eulerAngles.y < 181f)
		{
			RemoveIcon();
		}
		else if(!this._iconRemoved)
		{
			iconLocation.transform.gameObject.SetActive(true);
		}
		
		if( _bgObject != null)
		{
			// The background sits 10 units off the icon on X and Z.
			_bgObject.transform.position = iconLocation.gameObject.transform.position + new Vector3(10f, 0f, 10f);
		}
	}	
	
	public void AddIcon( string iconName, float scaleFactor = 0f, BackgroundObjects bgObject = BackgroundObjects.None, float bgObjectScale = 0f)
	{
		UIAtlas atlas = SVUIManager.Instance.GetAtlasForSpriteName(iconName, null);
		
		RemoveIcon();
		
		if( atlas != null)
		{
			if( bgObject != BackgroundObjects.None)
			{
				// Enum values index bgObjects directly: blue is 0 and orange is 1.
				_bgObject = bgObjects[(int)bgObject];
				if( _bgObject != null)
				{
					_bgObject.SetActive(true);
				}					
			}
			else
			{
				if( _bgObject != null)
				{
					_bgObject.SetActive(false);
				}
			}
			
			this.iconLocation.atlas = atlas;
			iconLocation.spriteName = iconName;
			iconLocation.MakePixelPerfect();
			
			Vector3 newScale = iconLocation.gameObject.transform.localScale;
			
			// A scaleFactor of 0 keeps the size. X is then forced negative so the icon is
			// mirrored; for example, (1,1,1) with factor 2 becomes (-2,2,2).
			if( scaleFactor != 0f)
			{
				newScale *= scaleFactor;
			}
			if(newScale.x > 0){
				newScale.x *= -1;
			}
			iconLocation.gameObject.transform.localScale = newScale;
			
			Vector3 iconPosition = iconLocation.gameObject.transform.localPosition;
			
			iconPosition.x = 0;
			iconLocation.gameObject.transform.localPosition = iconPosition;
			
			// Lets Update show the icon again; if no atlas was found, the icon stays removed.
			this._iconRemoved = false;
		}
	}
	
	public void RemoveIcon()
	{
		this._iconRemoved = true;
		
		if( _bgObject != null)
		{
			_bgObject.SetActive(false);
		}
		
		iconLocation.transform.gameObject.SetActive(false);		
	}
}
