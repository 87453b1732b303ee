// A small replacement of the NGUI widget library's UISprite, written from its callers: a widget that
// shows one sprite of an atlas, by name. Nothing is drawn; the sprite's size sets the widget's size.
using UnityEngine;

public class UISprite : UIWidget
{
	public UIAtlas atlas;
	public string spriteName;

	/// <summary>
	/// Sets the sprite by name. With atlasName the atlas of that name is used; else, with findAtlas,
	/// when the current atlas lacks the sprite, the first atlas that holds it. With hideIfMissing the
	/// widget is disabled while no atlas holds the sprite, and enabled again when one does.
	/// </summary>
	public void SetSprite(string name, bool makePixelPerfect = false, bool findAtlas = true, bool hideIfMissing = false, string atlasName = null)
	{
		if (!string.IsNullOrEmpty(atlasName))
		{
			UIAtlas named = UIAtlas.Find(name, atlasName);
			if (named != null) atlas = named;
		}
		else if (findAtlas && (atlas == null || atlas.GetSprite(name) == null))
		{
			UIAtlas holder = UIAtlas.Find(name, null);
			if (holder != null) atlas = holder;
		}
		spriteName = name;
		UISpriteData data = atlas != null ? atlas.GetSprite(name) : null;
		if (hideIfMissing) enabled = data != null;
		if (makePixelPerfect) MakePixelPerfect();
	}

	/// <summary>Gives the widget the sprite's size in pixels.</summary>
	public override void MakePixelPerfect()
	{
		base.MakePixelPerfect();
		UISpriteData data = atlas != null ? atlas.GetSprite(spriteName) : null;
		if (data == null) return;
		width = data.width;
		height = data.height;
	}
}
