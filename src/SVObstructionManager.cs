using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The world's grid of cells, one world unit each, and which cells the placed obstructions
/// cover. Cell (x, z) lies at world (x, z); the world spans the WORLD_* edges.
/// </summary>
public class SVObstructionManager : MonoBehaviour
{
	/// <summary>What covers a cell. Map data stores these as numbers.</summary>
	public enum TerrainType
	{
		UNDEFINED = 0,
		OBSTRUCTED = 1
	}

	public const int WORLD_MIN_EDGE_X = 0;
	public const int WORLD_MIN_EDGE_Y = 0;
	public const int WORLD_MAX_EDGE_X = 255;
	public const int WORLD_MAX_EDGE_Y = 255;

	public static SVObstructionManager Instance { get; private set; }

	/// <summary>Per obstruction: the first cell x, z and the size in cells.</summary>
	private readonly Dictionary<SVObstruction, int[]> covered = new Dictionary<SVObstruction, int[]>();

	private void Awake()
	{
		Instance = this;
	}

	private void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	public static float ObstructionToIsoX(int cellX)
	{
		return cellX;
	}

	public static float ObstructionToIsoZ(int cellZ)
	{
		return cellZ;
	}

	/// <summary>
	/// What covers each cell of the sizeX by sizeZ area whose corner is at position. With
	/// obstructedByTerrain, cells beyond the world's edges count as obstructed.
	/// </summary>
	public TerrainType[,] GetObstructedArea(Vector3 position, int sizeX, int sizeZ, bool obstructedByTerrain)
	{
		TerrainType[,] area = new TerrainType[sizeX, sizeZ];
		int originX = Mathf.RoundToInt(position.x);
		int originZ = Mathf.RoundToInt(position.z);
		for (int x = 0; x < sizeX; x++)
		{
			for (int z = 0; z < sizeZ; z++)
			{
				int cellX = originX + x;
				int cellZ = originZ + z;
				bool outside = cellX < WORLD_MIN_EDGE_X || cellX > WORLD_MAX_EDGE_X || cellZ < WORLD_MIN_EDGE_Y || cellZ > WORLD_MAX_EDGE_Y;
				if ((outside && obstructedByTerrain) || IsCovered(cellX, cellZ))
				{
					area[x, z] = TerrainType.OBSTRUCTED;
				}
			}
		}
		return area;
	}

	internal void Cover(SVObstruction obstruction, int x, int z, int sizeX, int sizeZ)
	{
		covered[obstruction] = new int[] { x, z, sizeX, sizeZ };
	}

	internal void Uncover(SVObstruction obstruction)
	{
		covered.Remove(obstruction);
	}

	private bool IsCovered(int cellX, int cellZ)
	{
		foreach (int[] cells in covered.Values)
		{
			if (cellX >= cells[0] && cellX < cells[0] + cells[2] && cellZ >= cells[1] && cellZ < cells[1] + cells[3])
			{
				return true;
			}
		}
		return false;
	}
}
