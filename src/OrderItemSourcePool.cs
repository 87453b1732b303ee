using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Container class for holding the remaining options to chose as an order task.
/// </summary>
public class OrderItemSourcePool
{
    public delegate string BucketFunction(ProtoOrderItemSource item);
    public delegate int FilterAdjustFunction(ProtoOrderItemSource item);
    public delegate bool FilterFunction(ProtoOrderItemSource item);

    private Dictionary<string, ProtoOrderItemSource> _itemPool = new Dictionary<string, ProtoOrderItemSource>();
    private int _cachedCount;
    private int _cachedWeight;

    public OrderItemSourcePool()
    {
    }

    public int Count
    {
        get
        {
            return _cachedCount;
        }
    }

    public void AddItemSource(ProtoOrderItemSource source)
    {
        // Weight is re-evaluated on every add, so a clone starts again from the expression's
        // weight. Bucketing keeps the current weight.
        source.runtimeChooseWeight = source.chooseWeight.EvaluateOrDefault(0);
        AddWithCurrentWeight(source);
    }

    private void AddWithCurrentWeight(ProtoOrderItemSource source)
    {
        if (_itemPool.ContainsKey(source.itemId))
        {
            // Re-adding the same id replaces the entry. Its old weight is removed from the cached
            // total, so count and weight stay consistent.
            _cachedWeight -= _itemPool[source.itemId].runtimeChooseWeight;
        }
        else
        {
            ++_cachedCount;
        }

        _cachedWeight += source.runtimeChooseWeight;

        _itemPool[source.itemId] = source;
    }

    private void RemoveItemSource(ProtoOrderItemSource source)
    {
        _cachedWeight -= source.runtimeChooseWeight;
        --_cachedCount;
        _itemPool.Remove(source.itemId);
    }

    public void AddAllItemSources(ProtoOrderItemSource[] sources)
    {
        if (sources != null)
        {
            for (int i = 0; i < sources.Length; i++)
            {
                AddItemSource(sources[i]);
            }
        }
    }

    /// <summary>
    /// Filters items from the item pool specified by the filter function.
    /// This iterates over individual items in the pool rather than creating a new
    /// filtered pool to improve performance for many subsequent filters.
    /// </summary>
    public void FilterItems(FilterFunction filter)
    {
        // Loop through this classes values and work out the ones to keep and ones to remove
        // Not using LINQ to improve performance.
        var sources = new List<ProtoOrderItemSource>(_itemPool.Values);
        for (int i = 0; i < sources.Count; i++)
        {
            ProtoOrderItemSource source = sources[i];
            if (!filter(source))
            {
                RemoveItemSource(source);
            }
        }
    }

    /// <summary>
    /// Filters and adjusts weights for items in the item pool, based on the calculation function.
    /// If the function returns 0, the item is removed.
    /// </summary>
    public void FilterAdjustItems(FilterAdjustFunction filter)
    {
        var sources = new List<ProtoOrderItemSource>(_itemPool.Values);
        for (int i = 0; i < sources.Count; i++)
        {
            ProtoOrderItemSource source = sources[i];
            int result = filter(source);
            // Zero removes the item and a positive result sets a new weight. A negative result
            // leaves the item and its weight unchanged.
            if (result == 0)
            {
                RemoveItemSource(source);
            }
            else if (result > 0)
            {
                AdjustWeight(source, result);
            }
        }
    }

    /// <summary>
    /// Iterates over the items and provides a collection of OrderItemSourcePools 
    /// based on the 'bucket' function
    /// </summary>
    public SODictionary<OrderItemSourcePool> GetBucketedSubsets(BucketFunction bucketFilter)
    {
        var bucketedResults = new SODictionary<OrderItemSourcePool>();
        foreach (ProtoOrderItemSource source in _itemPool.Values)
        {
            string bucketName = bucketFilter(source);
            // An empty or null bucket name drops the item from every subset.
            if (string.IsNullOrEmpty(bucketName))
            {
                continue;
            }

            if (!bucketedResults.ContainsKey(bucketName))
            {
                bucketedResults.Add(bucketName, new OrderItemSourcePool());
            }

            bucketedResults[bucketName].AddWithCurrentWeight(source);
        }

        return bucketedResults;
    }

    public ProtoOrderItemSource GetRandomWeightedItem()
    {
        ProtoOrderItemSource randomItem = null;

        // Random.Range with int arguments excludes the max. Example: weights 2 and 3 give a roll
        // of 0–4, so 0–1 picks the first and 2–4 the second. With a total weight of 0, no item is
        // chosen.
        int randomIndex = UnityEngine.Random.Range(0, _cachedWeight);
        int weightCount = 0;
        foreach (ProtoOrderItemSource source in _itemPool.Values)
        {
            weightCount += source.runtimeChooseWeight;
            if (randomIndex < weightCount)
            {
                randomItem = source;
                break;
            }
        }

        //  Removed checks for item not found - shouldn't ever happen since
        //  we're randomly choosing between 0 and total pool weight.

        return randomItem;
    }

    public void AdjustWeight(ProtoOrderItemSource source, int newValue)
    {
        // The cached total is updated by the difference before the stored weight changes, keeping
        // the sum equal to the per-source weights.
        _cachedWeight += newValue - source.runtimeChooseWeight;
        source.runtimeChooseWeight = newValue;
    }

    public ProtoOrderItemSource GetHighestWeightedItem()
    {
        ProtoOrderItemSource highestWeightedSource = null;

        foreach (ProtoOrderItemSource source in _itemPool.Values)
        {
            if (highestWeightedSource == null)
            {
                highestWeightedSource = source;
            }

            if (source.runtimeChooseWeight > highestWeightedSource.runtimeChooseWeight)
            {
                highestWeightedSource = source;
            }
        }

        return highestWeightedSource;
    }

    public ProtoOrderItemSource GetRandomItem()
    {
        ProtoOrderItemSource randomItem = null;

        // The index is zero-based over enumeration order. An empty pool returns null.
        int randomIndex = UnityEngine.Random.Range(0, _cachedCount);
        foreach (ProtoOrderItemSource source in _itemPool.Values)
        {
            if (randomIndex == 0)
            {
                randomItem = source;
                break;
            }

            --randomIndex;
        }

        return randomItem;
    }

    public ProtoOrderItemSource GetItemSource(string itemId)
    {
        // The dictionary indexer throws for an id not in the pool. Callers rely on chosen items
        // still being present.
        return _itemPool[itemId];
    }

    /// <summary>
    /// Clones the items in this pool into a new one.
    /// </summary>
    public OrderItemSourcePool Clone()
    {
        // The clone holds the same source objects, so AdjustWeight on the clone also changes
        // runtimeChooseWeight seen through the original pool.
        OrderItemSourcePool clonedPool = new OrderItemSourcePool();
        foreach (ProtoOrderItemSource source in _itemPool.Values)
        {
            clonedPool.AddItemSource(source);
        }

        return clonedPool;
    }
}
