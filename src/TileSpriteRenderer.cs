/*
 * Shows one atlas sprite on a mesh by copying the filter's mesh and filling its second UV channel
 * with the sprite's left and bottom border values; it also runs in edit mode. Setting atlas or
 * spriteName clears the cached sprite and calls UpdateUV, which asks GetAtlasSprite for the
 * sprite. GetAtlasSprite stores the sprite before calling UpdateUV itself, so that nested call
 * finds the cache filled and does not loop.
 */
using UnityEngine;

//don't forget to add these scripts to the CPSpriteFactory class
[RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
[ExecuteInEditMode]
public class TileSpriteRenderer : MonoBehaviour
{
    [SerializeField]
    private UIAtlas _atlas;
    [SerializeField]
    private string _spriteName;
    protected UISpriteData _sprite;

    MeshFilter _meshFilter;
    MeshRenderer _meshRenderer;

    /// <summary>
    /// Fetched on first use and cached for later calls.
    /// </summary>
    MeshFilter meshFilter
    {
        get
        {
            if(_meshFilter == null)
            {
                _meshFilter = GetComponent<MeshFilter>();
            }
            return _meshFilter;
        }
    }

    MeshRenderer meshRenderer
    {
        get
        {
            if(_meshRenderer == null)
            {
                _meshRenderer = GetComponent<MeshRenderer>();
            }
            return _meshRenderer;
        }
    }


    /// <summary>
    ///  The atlas used by this widget.
    /// </summary>

    public UIAtlas atlas
    {
        get
        {
            return _atlas;
        }
        set
        {
            if (_atlas != value)
            {
                _atlas = value;
                _sprite = null;

                // With no sprite name yet, a new atlas adopts its first sprite.
                if (string.IsNullOrEmpty(_spriteName) && atlas != null && atlas.spriteList.Count > 0)
                {
                    _spriteName = _atlas.spriteList[0].name;
                }

                if (!string.IsNullOrEmpty(_spriteName))
                {
                    // Tiger Style: Unity doesn't have a way to force an atlas asset to reload
                    string tmp = _spriteName;
                    // Blanking the name first makes the spriteName setter see a change, so it
                    // clears the cache and rebuilds the UVs for the same name.
                    _spriteName = string.Empty;
                    spriteName = tmp;
                    UpdateUV();
                }
            }
        }
    }

    public string spriteName
    {
        get
        {
            return _spriteName;
        }
        set
        {
            if (string.IsNullOrEmpty(value))
            {
                // An empty name only clears _spriteName; the cached sprite and mesh are left as
                // they were.
                if (string.IsNullOrEmpty(_spriteName))
                {
                    return;
                }

                _spriteName = string.Empty;
            }
            else if (_spriteName != value)
            {
                _spriteName = value;
                _sprite = null;
                UpdateUV();
            }
        }
    }

    /// <summary>
    /// Returns true if the Sprite isn't null
    /// </summary>
    public bool isValid { get { return GetAtlasSprite() != null; } }

    /// <summary>
    /// Access to the texture used by the referenced material.
    /// </summary>
	public Texture mainTexture
	{
		get
		{
			// sharedMaterial is common to every renderer using that material, so the setter
			// changes the texture for all of them.
			if (meshRenderer != null && meshRenderer.sharedMaterial != null)
				return meshRenderer.sharedMaterial.mainTexture;
			return null;
		}
		set
		{
            if (meshRenderer != null && meshRenderer.sharedMaterial != null)
            {
				meshRenderer.sharedMaterial.mainTexture = value;
			}
		}
	}

    /// <summary>
    /// Retrieve the atlas sprite referenced by the spriteName field.
    /// </summary>

    public UISpriteData GetAtlasSprite()
    {
        // The sprite is looked up once and cached; changing the name or atlas clears this
        // cache.
        if ((_sprite == null) && (_atlas != null))
        {
            if (!string.IsNullOrEmpty(_spriteName))
            {
                // A named sprite missing from the atlas yields null and leaves the cache empty,
                // without falling back to the first sprite.
                UISpriteData sprite = _atlas.GetSprite(_spriteName);
                if (sprite == null)
                {
                    return null;
                }
                _sprite = sprite;
            }

            // Without a name, the atlas's first sprite is used and its name stored, so later
            // lookups take the named path.
            if (_sprite == null && _atlas.spriteList.Count > 0)
            {
                UISpriteData sprite = _atlas.spriteList[0];
                if (sprite == null)
                {
                    return null;
                }
                _sprite = sprite;

                if (_sprite == null)
                {
                    return null;
                }
                _spriteName = _sprite.name;
            }
            if (_sprite != null)
            {
                UpdateUV();
            }
        }
        return _sprite;
    }

    public void UpdateUV()
    {
        if(meshFilter == null)
        {
            return;
        }
        
        UISpriteData sprite = GetAtlasSprite();
        if (sprite == null)
        {
            return;
        }

        // The result goes into a new Mesh, so the source mesh is not edited. Only vertices, uv and
        // triangles carry over, and each call builds another mesh from the current one.
        Mesh oldMesh = meshFilter.sharedMesh;
        Mesh newMesh = new Mesh();
        newMesh.vertices = oldMesh.vertices;
        newMesh.uv = oldMesh.uv;
        newMesh.triangles = oldMesh.triangles;

        // Every vertex gets the same UV2; for example, a left border of 4 and a bottom border of 2
        // give (4, 2) on all vertices.
        Vector2[] uv2s = new Vector2[newMesh.uv.Length];
        for (int i = 0; i < uv2s.Length; ++i)
        {
            uv2s[i].x = sprite.borderLeft;
            uv2s[i].y = sprite.borderBottom;
        }

        newMesh.uv2 = uv2s;
        meshFilter.sharedMesh = newMesh;
    }
}
