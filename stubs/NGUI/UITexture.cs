// A small replacement of the NGUI widget library's UITexture, written from its callers: a widget that
// shows a whole texture, or its material's texture. Nothing is drawn.
using UnityEngine;

public class UITexture : UIWidget
{
	public Material material;
	Texture mTexture;

	public Texture mainTexture
	{
		get
		{
			if (mTexture != null) return mTexture;
			return material != null ? material.mainTexture : null;
		}
		set { mTexture = value; }
	}

	/// <summary>Gives the widget the texture's size in pixels.</summary>
	public override void MakePixelPerfect()
	{
		base.MakePixelPerfect();
		Texture tex = mainTexture;
		if (tex == null) return;
		width = tex.width;
		height = tex.height;
	}
}
