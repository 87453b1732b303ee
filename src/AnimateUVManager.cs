using UnityEngine;

public class AnimateUVManager : MonoBehaviour 
{
	const string OFFSET_X_PROPERY_NAME 	= "_UVOffsetX";
	const string OFFSET_Y_PROPERY_NAME 	= "_UVOffsetY";
	const string OFFSET_Z_PROPERY_NAME 	= "_UVOffsetZ";
	/// <summary>
	/// The slot count per material; shader arrays must be at least this long.
	/// </summary>
	const int OFFSET_ARRAY_LENGTH 		= 200;

	private static AnimateUVManager _instance;
	public static  AnimateUVManager Instance{get{return _instance;}}

	/// <summary>
	/// Keyed by material instance id as a string; one block holds every renderer's offsets for that
	/// material.
	/// </summary>
	private SODictionary<MaterialBlock> materials = new SODictionary<MaterialBlock>();
    //the above class stores target information for how many materials we've assigned a block to. 
    //it also has an allocator which provides indexes (shader paramaters) to the blocks.

    void Awake()
	{
		if (this.GetType() == typeof(AnimateUVManager))
		{
			_instance = this;
		}
	}

	void OnDestroy()
	{
		_instance = null;
	}

	public void SetOffset(Material material, int index, Vector3 offset, Renderer r)
	{
        //the data comes from animated parts.  They have an array that they set on a block. they give data that places on an indexed instance variable, offset[], using keyframing data
		if(index >= 0 && index < OFFSET_ARRAY_LENGTH)
		{
			string instanceId = WellezoConvert.ToStringInvariant(material.GetInstanceID());
			MaterialBlock mb;
			// Offsets for unregistered materials are ignored without error.
			if(materials.TryGetValue(instanceId, out mb) && mb != null)
			{
				mb.offsetX[index] = offset.x;
				mb.offsetY[index] = offset.y;
				mb.offsetZ[index] = offset.z;

				// Resends the whole array on every call, so each renderer receives every slot's
				// current value.
				mb.matPropertyBlock.SetFloatArray(OFFSET_X_PROPERY_NAME, mb.offsetX);
				mb.matPropertyBlock.SetFloatArray(OFFSET_Y_PROPERY_NAME, mb.offsetY);
                mb.matPropertyBlock.SetFloatArray(OFFSET_Z_PROPERY_NAME, mb.offsetZ);

				if(r != null)
				{
					r.SetPropertyBlock(mb.matPropertyBlock);
				}
			}
		}
	}

	public int[] ClaimIndiciesOnMaterial(Material material, int numToClaim)
	{
        //if we havn't assign a material block for these materails before, assign it, and allocate 200 floats.

        if(numToClaim == 0)
		{
			return null;
		}

		if(material == null)
		{
			return null;
		}

		string instanceId = WellezoConvert.ToStringInvariant(material.GetInstanceID());
		MaterialBlock mb;
		if(!materials.TryGetValue(instanceId, out mb) || mb == null)
		{
			mb = new MaterialBlock();

			//claim index 0
			mb.allocator.ClaimIndicies(1);
			materials[instanceId] = mb;
		}

		return mb.allocator.ClaimIndicies(numToClaim);
	}

	public void UnclaimIndiciesOnMaterial(Material material, int[] indicies)
	{
		if(material == null)
		{
			return;
		}
		string instanceId = WellezoConvert.ToStringInvariant(material.GetInstanceID());
		MaterialBlock mb;
		if(materials.TryGetValue(instanceId, out mb) && mb != null)
		{
			// The block stays in the dictionary even after all slots are freed.
			mb.allocator.UnclaimIndicies(indicies);
		}
	}

	private class MaterialBlock
	{
		public float[ ] offsetX;
		public float[ ] offsetY;
		public float[ ] offsetZ;
		public IndexAllocator allocator;
		public MaterialPropertyBlock matPropertyBlock;
		
		public MaterialBlock()
		{
			offsetX = new float[OFFSET_ARRAY_LENGTH];
			offsetY = new float[OFFSET_ARRAY_LENGTH];
			offsetZ = new float[OFFSET_ARRAY_LENGTH];
			allocator = new IndexAllocator(OFFSET_ARRAY_LENGTH);
			matPropertyBlock = new MaterialPropertyBlock();
		}
	}
}
