// A small replacement of the NGUI widget library's UIAtlas, written from its callers: a named list of
// sprites cut from one texture, drawn with one material. Every atlas created is known to the
// replacement, so a sprite can be found by its name or its atlas's name (UISprite.SetSprite).
using System.Collections.Generic;
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
	static readonly List<UIAtlas> mAll = new List<UIAtlas>();

	public Material spriteMaterial;
	public List<UISpriteData> spriteList = new List<UISpriteData>();

	public UIAtlas() { mAll.Add(this); }

	public Texture texture { get { return spriteMaterial != null ? spriteMaterial.mainTexture : null; } }

	public UISpriteData GetSprite(string name)
	{
		if (string.IsNullOrEmpty(name)) return null;
		foreach (UISpriteData s in spriteList)
			if (s != null && s.name == name) return s;
		return null;
	}

	/// <summary>The living atlas named atlasName, or, with no name, the first that holds spriteName.</summary>
	internal static UIAtlas Find(string spriteName, string atlasName)
	{
		mAll.RemoveAll(a => a == null);
		foreach (UIAtlas a in mAll)
		{
			if (!string.IsNullOrEmpty(atlasName)) { if (a.name == atlasName) return a; }
			else if (a.GetSprite(spriteName) != null) return a;
		}
		return null;
	}
}
