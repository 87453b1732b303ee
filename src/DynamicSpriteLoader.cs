/*
 * On Start, makes sure this object has a UISprite, adding one if it lacks one, and sets that
 * sprite to spriteName from atlasName.
 */
using UnityEngine;

public class DynamicSpriteLoader : MonoBehaviour
{
	public string spriteName;
	public string atlasName;

	private UISprite _spriteComponent;

	void Start()
	{
		_spriteComponent = GetComponent<UISprite>();
		
		//Doesn't have a sprite component, so add one
		if(_spriteComponent == null)
		{
			_spriteComponent = gameObject.AddComponent<UISprite>();
		}

		_spriteComponent.SetSprite(spriteName, true, true, false, atlasName);
	}
}
