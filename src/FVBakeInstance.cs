using UnityEngine;

/// <summary>
/// A mesh that is baked together with others of its kind. When a controller changes the mesh's
/// data (its uv2 parameters) the bake is out of date until it is baked again.
/// </summary>
public class FVBakeInstance : MonoBehaviour
{
	public bool IsMeshDirty { get; private set; }

	public void MarkDirtyMesh()
	{
		IsMeshDirty = true;
	}
}
