/*
 * Remaps a renderer's mesh UVs into one sprite's rectangle of an atlas texture and points every
 * submesh at the atlas material. Awake does this once, and only for a SkinnedMeshRenderer. It
 * first clones that renderer's shared mesh so the edit stays on this object. For other renderers
 * the mesh stays null and nothing is changed. The spriteData property caches the sprite lookup and
 * refreshes it when spriteName changes.
 */
using UnityEngine;

[RequireComponent (typeof (Renderer))]
public class MeshAtlas: MonoBehaviour
{
    public UIAtlas atlas;
    public string spriteName;
    private UISpriteData _spriteData;

    public UISpriteData spriteData
    {
        get
        {
            if(atlas != null)
            {
                if(_spriteData == null || _spriteData.name != spriteName)
                    _spriteData = atlas.GetSprite(spriteName);
            }
            return _spriteData;
        }
    }

	// Use this for initialization
	void Awake()
	{
        // Sanity check
        if(atlas == null)
        {
            return;
        }

        var renderer = GetComponent<Renderer>();
        Mesh mesh = null;
        if (renderer is SkinnedMeshRenderer)
        {
            mesh = Mesh.Instantiate((renderer as SkinnedMeshRenderer).sharedMesh);

            (renderer as SkinnedMeshRenderer).sharedMesh = mesh;
        }

        // Set the renderer to use the correct atlas material
        if (renderer != null && mesh != null)
        {
            Material[] mats = new Material[mesh.subMeshCount];
            for (int i = 0; i < mesh.subMeshCount; ++i)
            {
                mats[i] = atlas.spriteMaterial;
            }
            renderer.sharedMaterials = mats;
        }

        // Alter the UVs to accomodate the atlas.
        // from: http://answers.unity3d.com/questions/716123/changing-mesh-uv-coordinates-via-script.html
        // Get the UV Mapping of the sprite.
        UISpriteData spriteData = atlas.GetSprite(spriteName);
		
        // See if there was actually a valid UV mapping available.
        if (spriteData != null && mesh != null)
        {
            // Sprite rectangles are measured from the texture's top and UVs from its bottom, so
            // the offset flips y. A 512-pixel-high texture with a sprite at y 0 and height 64
            // gives offsetY 448, mapping UV y 0 to 0.875 and UV y 1 to 1.
            int offsetY = (atlas.texture.height - (spriteData.y + spriteData.height));
            int offsetX = spriteData.x;
        
            int pixelWidth = spriteData.width;
            int pixelHeight = spriteData.height;

            Vector2[] meshUVs = mesh.uv;
            for (int i = 0; i < meshUVs.Length; ++i)
            {
                meshUVs[i] = new Vector2((meshUVs[i].x * pixelWidth + offsetX) / atlas.texture.width, (meshUVs[i].y * pixelHeight + offsetY) / atlas.texture.height);
            }

            mesh.uv = meshUVs;
        }

    }

    public Vector2 spriteSize 
    { 
        get 
        { 
            // Without an atlas or sprite this returns (1,1) rather than zero.
            return spriteData != null ? new Vector2(spriteData.width, spriteData.height) : Vector2.one; 
        }  
    }
    public Vector2 atlasSize
    {
        get
        {
            return atlas != null ? new Vector2(atlas.texture.width, atlas.texture.height) : Vector2.one;
        }
    }
}
