using UnityEngine;

/// <summary>
/// A world object's footprint on the obstruction grid: sizeX by sizeZ cells centred on the
/// object. Add marks the cells covered, Remove frees them; the object leaves the grid when destroyed.
/// </summary>
public class SVObstruction : MonoBehaviour
{
	public int sizeX = 1;
	public int sizeZ = 1;
	/// <summary>Whether the world's edges (terrain) block this object's placement.</summary>
	public bool obstructedByTerrain = true;

	/// <summary>True while the object covers its cells.</summary>
	public bool IsObstructing { get; private set; }

	public void Add()
	{
		if (SVObstructionManager.Instance == null)
		{
			return;
		}
		Vector3 position = transform.position;
		int x = Mathf.RoundToInt(position.x) - sizeX / 2;
		int z = Mathf.RoundToInt(position.z) - sizeZ / 2;
		SVObstructionManager.Instance.Cover(this, x, z, sizeX, sizeZ);
		IsObstructing = true;
	}

	/// <summary>Frees the cells, as when the object is picked up to be moved.</summary>
	public void Remove()
	{
		if (IsObstructing && SVObstructionManager.Instance != null)
		{
			SVObstructionManager.Instance.Uncover(this);
		}
		IsObstructing = false;
	}

	/// <summary>Whether the cells the object would cover where it stands are all free.</summary>
	public bool CanPlaceHere()
	{
		if (SVObstructionManager.Instance == null)
		{
			return true;
		}
		Vector3 position = transform.position;
		Vector3 corner = new Vector3(Mathf.RoundToInt(position.x) - sizeX / 2, 0f, Mathf.RoundToInt(position.z) - sizeZ / 2);
		foreach (SVObstructionManager.TerrainType cell in SVObstructionManager.Instance.GetObstructedArea(corner, sizeX, sizeZ, obstructedByTerrain))
		{
			if (cell != SVObstructionManager.TerrainType.UNDEFINED)
			{
				return false;
			}
		}
		return true;
	}

	private void OnDestroy()
	{
		Remove();
	}
}
