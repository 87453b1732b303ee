/*
 * Chooses and places the random obstacles that appear when a land expansion opens. It first totals
 * the clearing costs per cost item of the matching obstacles already in the world. It then builds,
 * depth first, every way to split the configured obstacle count among the obstacle types flagged
 * for expansion. Each split is scored by the variance of the per-item totals it would produce. One
 * split is picked at random from those whose variance is within the configured range of the
 * lowest. That split is placed at free random cells in the expansion tile, and a save is
 * requested.
 */
using System;
using System.Collections.Generic;

public class LandExpansionObstacles
{

    public const string OBSTACLES_COUNT_SETTING_KEY = "LandExpansionObstaclesCount";
    public const string COST_VARIANCE_RANGE_SETTING_KEY = "LandExpansionObstaclesCostVarianceRange";

    /// <summary>
    /// Built once on first use and kept for the life of the process; only proto entries with
    /// generateOnExpansion set are included.
    /// </summary>
    private static Dictionary<string, ProtoObstacles> _protoObstacles;

    /// <summary>
    /// Maps obstacle proto id to how many of that type this split adds; the keys are filled in
    /// sorted order by getNextObstacleTypes.
    /// </summary>
    private Dictionary<string, int> obstacles = new Dictionary<string, int>();

    private static bool debug = false;

    public LandExpansionObstacles()
    {

    }

    public static int GetObstaclesCount()
    {
        return (int)SVProtoDatabase.GetSetting(OBSTACLES_COUNT_SETTING_KEY);
    }

    public static float GetCostVarianceRange()
    {
        return (float)SVProtoDatabase.GetSetting(COST_VARIANCE_RANGE_SETTING_KEY);
    }

    public static Dictionary<string, int> GetObstacleCosts()
    {
        // Only the first clearing part of each obstacle counts toward its cost.
        Dictionary<string, ProtoObstacles> options = FilterProtoObstacles();

        Dictionary<string, int> costs = new Dictionary<string, int>();

        foreach (string key in options.Keys)
        {
            ProtoObstacles proto = options[key];
            HashSet<UnityEngine.GameObject> entities = SVEntitiesManager.GetWorldEntitiesByProtoId(key);
            int numEntities = entities.Count;

            int existing = 0;
            costs.TryGetValue(proto.clearingParts[0].costItem, out existing);
            // For example, three existing entities of a type whose first part costs 5 of some item
            // add 15 to that item's total.
            existing += (proto.clearingParts[0].costAmount * numEntities);
            costs[proto.clearingParts[0].costItem] = existing;
        }

        return costs;
    }

    /// <summary>
    /// Computes the population variance: the mean, then the average squared distance from it. For
    /// costs 2 and 4, the mean is 3, the deltas are -1 and 1, and the variance is 1. An empty list
    /// gives NaN, because both float divisions are by zero.
    /// </summary>
    public static float CalculateVariance(List<int> costs)
    {
        float sum = 0;
        foreach (int i in costs)
        {
            sum += i;
        }
        sum /= costs.Count;

        float variance = 0;
        foreach (int i in costs)
        {
            float delta = i - sum;
            float sqrDelta = delta * delta;
            variance += sqrDelta;
        }
        variance /= costs.Count;

        return variance;
    }

    private static Dictionary<string, ProtoObstacles> FilterProtoObstacles()
    {
        if (_protoObstacles == null)
        {
            // The cache is assigned before it is filled, so later calls return this same
            // dictionary.
            _protoObstacles = new Dictionary<string, ProtoObstacles>();
            Dictionary<string, ProtoObstacles> _obstacles = SVProtoDatabase.GetDataByType<ProtoObstacles>(true);
            foreach (KeyValuePair<string, ProtoObstacles> obstacle in _obstacles)
            {
                if (obstacle.Value.generateOnExpansion)
                {
                    _protoObstacles.Add(obstacle.Key, obstacle.Value);
                }
            }
        }

        return _protoObstacles;
    }

    public static void AddObstacles(ProtoLandExpansion expansion)
    {
        Dictionary<string, ProtoObstacles> options = FilterProtoObstacles();
        Dictionary<string, int> prevCosts = GetObstacleCosts();

        if (debug)
        {
            string costString = "{";
            int count = 0;
            foreach (KeyValuePair<string, int> cost in prevCosts)
            {
                costString += cost.Key + ":" + cost.Value;
                count++;
                if (count < prevCosts.Count)
                {
                    costString += ",";
                }
            }
            costString += "}";
        }

        int numNewObstacles = GetObstaclesCount();

        List<LandExpansionObstacles> validObstacles = new List<LandExpansionObstacles>();

        Stack<LandExpansionObstacles> possibleObstacleOptions = new Stack<LandExpansionObstacles>();
        // The search starts from an empty split; each pop either completes a split or branches on
        // the next obstacle type.
        possibleObstacleOptions.Push(new LandExpansionObstacles());

        while (possibleObstacleOptions.Count > 0)
        {
            LandExpansionObstacles op = possibleObstacleOptions.Pop();

            if (op.getTotalObstacles() == numNewObstacles)
            {
                validObstacles.Add(op);
            }
            else if (op.getTotalObstacles() < numNewObstacles)
            {
                // A split that has used up every type without reaching the count gets an empty
                // list back, so that branch ends.
                List<LandExpansionObstacles> newObstaclesOptions = op.getNextObstacleTypes(numNewObstacles);
                if (newObstaclesOptions != null)
                {
                    foreach (LandExpansionObstacles newObstaclesOption in newObstaclesOptions)
                    {
                        possibleObstacleOptions.Push(newObstaclesOption);
                    }
                }
            }
            else
            {
                SVDebugLog.SplunkLog("LandExpansionObstacles.AddObstacle newObstaclesOption.getTotalObstacles()=" + op.getTotalObstacles() + " > numNewObstacles=" + numNewObstacles, string.Empty, string.Empty);
            }

        }

        // Sorting ascending puts the lowest-variance split first. Each comparison recomputes both
        // variances, which rescans world entities.
        validObstacles.Sort(CompareCostVariance);

        if (validObstacles.Count < 1)
        {
            SVDebugLog.SplunkLog("LandExpansionObstacles.AddObstacles validObstacles.Count=" + validObstacles.Count + " < 1", string.Empty, string.Empty);
            return;
        }

        float minVariance = validObstacles[0].getCostVariance();

        float varianceRange = GetCostVarianceRange();

        List<LandExpansionObstacles> top = new List<LandExpansionObstacles>();

        foreach (LandExpansionObstacles obstacle in validObstacles)
        {
            // With a lowest variance of 1.0 and a range of 0.5, splits up to 1.5 are kept. Because
            // the list is sorted, the loop stops at the first split above that. The first split
            // always qualifies when the range is not negative.
            if (obstacle.getCostVariance() <= minVariance + varianceRange)
            {
                top.Add(obstacle);
            }
            else
            {
                break;
            }
        }

        // Unity's integer Random.Range excludes the upper bound, so this indexes within top.
        int randomIndex = UnityEngine.Random.Range(0, top.Count);
        LandExpansionObstacles pick = top[randomIndex];

        pick.place(expansion);
    }

    public static int CompareCostVariance(LandExpansionObstacles a, LandExpansionObstacles b)
    {
        if (a.getCostVariance() < b.getCostVariance())
        {
            return -1;
        }
        else if (a.getCostVariance() == b.getCostVariance())
        {
            return 0;
        }

        return 1;
    }

    public int getTotalObstacles()
    {
        // A null dictionary counts as zero obstacles.
        if (obstacles == null)
        {
            return 0;
        }

        int total = 0;

        foreach (int count in obstacles.Values)
        {
            total += count;
        }

        return total;
    }

    public float getCostVariance()
    {
        Dictionary<string, ProtoObstacles> options = FilterProtoObstacles();
        // A fresh copy of the current world totals is taken, so adding this split's costs does not
        // change any shared state.
        Dictionary<string, int> costs = GetObstacleCosts();

        foreach (KeyValuePair<string, int> ob in obstacles)
        {
            ProtoObstacles proto = options[ob.Key];

            int value = 0;
            costs.TryGetValue(proto.clearingParts[0].costItem, out value);
            // Each type in the split adds its count times its first-part cost to that item's
            // total. A cost item not yet in the world starts from 0.
            costs[proto.clearingParts[0].costItem] = value + (proto.clearingParts[0].costAmount * ob.Value);
        }

        return CalculateVariance(new List<int>(costs.Values));
    }

    /// <summary>
    /// Branches on one new obstacle type, chosen as the first proto id in sorted order that this
    /// split lacks. It returns one split for each count from 0 up to what remains before the limit.
    /// For example, with 1 already chosen and a limit of 3, it gives counts 0, 1 and 2. If every
    /// type is already used, or the limit is reached, the list is empty.
    /// </summary>
    public List<LandExpansionObstacles> getNextObstacleTypes(int limit)
    {
        List<LandExpansionObstacles> arr = new List<LandExpansionObstacles>();

        int total = getTotalObstacles();
        if (total >= limit)
        {
            return arr;
        }

        string nextObstacle = string.Empty;

        Dictionary<string, ProtoObstacles> options = FilterProtoObstacles();
        List<string> possibleKeys = new List<string>(options.Keys);
        List<string> existingKeys = new List<string>(obstacles.Keys);

        possibleKeys.Sort();

        foreach (string key in possibleKeys)
        {
            if (!existingKeys.Contains(key))
            {
                nextObstacle = key;
                break;
            }
        }

        if (!string.IsNullOrEmpty(nextObstacle))
        {
            for (int i = 0; total + i <= limit; i++)
            {
                LandExpansionObstacles option = new LandExpansionObstacles();
                // Each branch copies the dictionary, so siblings on the stack never share counts.
                option.obstacles = new Dictionary<string, int>(obstacles);
                option.obstacles[nextObstacle] = i;
                arr.Add(option);
            }
        }

        return arr;
    }

    public void place(ProtoLandExpansion expansion)
    {
        Dictionary<string, ProtoObstacles> options = FilterProtoObstacles();

        foreach (KeyValuePair<string, int> option in obstacles)
        {
            ProtoObstacles proto = options[option.Key];

            for (int i = 0; i < option.Value; i++)
            {
                UnityEngine.GameObject prefab = SVAssetManager.Load<UnityEngine.GameObject>(proto.prefab);
                UnityEngine.GameObject entity = SVEntitiesManager.CreateEntity(prefab, UnityEngine.Vector3.zero, 1.0f);
                SVObstruction obstruction = entity.GetComponent<SVObstruction>();

                UnityEngine.Vector3 pos = UnityEngine.Vector3.zero;

                bool isPositionValid = false;

                int placementAttemptCount = 0;

                while (!isPositionValid)
                {
                    placementAttemptCount++;
                    if (placementAttemptCount > 20)
                    {
                        SVDebugLog.SplunkLog("LandExpansionObstacles.place max placementAttemptCount=" + placementAttemptCount + " - giving up; there will be overlap(s).  Expansion=" + expansion.id, string.Empty, string.Empty);
                        break;
                    }

                    // Half the footprint, rounded down, plus one cell keeps the obstacle and a
                    // one-cell border inside the tile. For example, sizeX 3 gives halfWidth 1, so
                    // x is drawn from 2 up to _cellsPerTile - 3.
                    int halfWidth = (int)UnityEngine.Mathf.Floor(obstruction.sizeX / 2f);
                    int halfHeight = (int)UnityEngine.Mathf.Floor(obstruction.sizeZ / 2f);

                    int x = UnityEngine.Random.Range(halfWidth + 1, LandExpansionManager._cellsPerTile - (halfWidth + 1));
                    int z = UnityEngine.Random.Range(halfHeight + 1, LandExpansionManager._cellsPerTile - (halfHeight + 1));

                    // The local cell is shifted by the tile's grid position to get a cell in the
                    // world grid.
                    x = (expansion.x * LandExpansionManager._cellsPerTile) + x;
                    z = (expansion.y * LandExpansionManager._cellsPerTile) + z;

                    pos = new UnityEngine.Vector3(SVObstructionManager.ObstructionToIsoX(x), 0, SVObstructionManager.ObstructionToIsoZ(z));

                    // The checked area starts one cell before the footprint and is two cells wider
                    // and deeper, so obstacles keep a one-cell gap from anything already there.
                    UnityEngine.Vector3 checkPos = new UnityEngine.Vector3(pos.x - 1, pos.y, pos.z - 1);

                    isPositionValid = true;

                    // check to see if anything already exists in this area
                    SVObstructionManager.TerrainType[,] obstructedArea = SVObstructionManager.Instance.GetObstructedArea(checkPos, obstruction.sizeX + 2, obstruction.sizeZ + 2, obstruction.obstructedByTerrain);
                    for (x = 0; x < obstructedArea.GetLength(0); x++)
                    {
                        for (z = 0; z < obstructedArea.GetLength(1); z++)
                        {
                            // Any cell whose terrain type is not UNDEFINED counts as occupied, so
                            // this position is rejected and another random cell is tried.
                            if (obstructedArea[x, z] != SVObstructionManager.TerrainType.UNDEFINED)
                            {
                                isPositionValid = false;
                                break;
                            }
                        }
                    }
                }

                // After 20 failed attempts the last tried position is used anyway.
                entity.transform.position = pos;

                if (obstruction != null)
                {
                    obstruction.Add();
                }

                SVEntitiesManager.Instance.MoveEntity(entity);
            }
        }

        // Placement requests a single save after all entities are created.
        SVGameManager.RequestSaveUserBlob();
    }

    public string ToString()
    {
        string obstacleString = "{obstacles:{";
        int count = 0;
        foreach (KeyValuePair<string, int> ob in obstacles)
        {
            obstacleString += ob.Key + ":" + ob.Value;
            count++;
            if (count < obstacles.Count)
            {
                obstacleString += ",";
            }
        }
        obstacleString += "}";
        // The variance is recomputed here against the current world totals.
        obstacleString += ",variance:" + getCostVariance() + "}";

        return obstacleString;
    }
}
