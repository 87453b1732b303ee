/*
 * Steers task choice toward content that is new to the player. Item sources are sorted into three
 * buckets: locked but unlocking soon, producer not bought, and recently unlocked. A bucket is
 * rolled by configured weight, and only that bucket's sources go to the inner builder. The factory
 * places this directly around the base builder, so it sees the pool after any outer filters.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class NewContentTaskBuilder : BucketedTaskBuilderBase
{
	private const string	RECENT_BUCKET_ID = "recent";
	private const string	LOCKED_BUCKET_ID = "locked";
	private const string	UNPURCHASED_BUCKET_ID = "unpurchased";
	
    

	public NewContentTaskBuilder(ProtoOrderTaskBuilder builderData, AbstractOrderTaskBuilder internalBuilder) : base(builderData, internalBuilder)
	{
		
	}
	
	/// <summary>
	/// The first matching check wins. A locked item is bucketed only if it unlocks within
	/// lockedNumLevelsAhead levels; otherwise it gets no bucket. With player level 10 and
	/// lockedNumLevelsAhead 2, an unlock at 12 counts and one at 13 does not. With
	/// recentNumLevelsBehind 3, an item with a bought producer unlocked at 8 is recent and one
	/// unlocked at 7 is not.
	/// </summary>
	protected override string	GetBucketForSource(ProtoOrderItemSource source)
	{
		string bucket = null;
		
		int playerLevel = SVLevelManager.Instance.Level;
		
		ProtoInventoryItem protoItem = SVProtoDatabase.GetDataByTypeAndId<ProtoInventoryItem>(source.itemId);
		
		if (protoItem.locked())
		{
			if (protoItem.levelUnlock <= playerLevel + _builderData.lockedNumLevelsAhead)
			{
				bucket = LOCKED_BUCKET_ID;
			}
		}
		else if (!HasPurchasedProducer(source, protoItem))
		{
			bucket = UNPURCHASED_BUCKET_ID;
		}
		else if (protoItem.levelUnlock > playerLevel - _builderData.recentNumLevelsBehind)
		{			
			bucket = RECENT_BUCKET_ID;
		}
		
		return bucket;
	}
	
    /// <summary>
    /// Source types not listed count as having a producer.
    /// </summary>
    public static bool	HasPurchasedProducer(ProtoOrderItemSource source, ProtoInventoryItem item)
    {
        bool hasProducer = true;

        switch (source.type)
        {
		    case OrderItemSourceType.craft:
		    case OrderItemSourceType.poiCraft:
        		hasProducer = item.CanCraft();
        		break;
        	case OrderItemSourceType.animal:
        	case OrderItemSourceType.tree:
        		hasProducer = item.CanProduce();
        		break;
        	case OrderItemSourceType.poi:
        		hasProducer = item.HasExpansion();
        		break;
        }
        
        return hasProducer;
    }
	
	/// <summary>
	/// Returns an empty string when there are no buckets, which the base BuildTask treats as a
	/// missing bucket and answers with null. Weights are taken from GetBucketWeight in the order
	/// the collection enumerates.
	/// </summary>
	protected override string	ChooseBucket(ICollection<string> validBuckets)
	{
		string bucketId = string.Empty;
		
		int numBuckets = validBuckets.Count;
		if (numBuckets > 0)
		{
            int[] bucketWeights = new int[numBuckets];
			string[] bucketIds = new string[numBuckets];
			int count = 0;
			
			foreach (string bucket in validBuckets)
			{				
				bucketWeights[count] = GetBucketWeight(bucket);
				bucketIds[count] = bucket;
				count++;
			}
			
			bucketId = bucketIds[OrderboardHelpers.GetRandomWeightedIndexFromArray(bucketWeights)];
		}

		return bucketId;
	}
	
	/// <summary>
	/// Unknown bucket ids weigh 0.
	/// </summary>
	private int	GetBucketWeight(string bucketId)
	{
		switch (bucketId)
		{
			case LOCKED_BUCKET_ID:
				return _builderData.lockedItemWeight;
			case UNPURCHASED_BUCKET_ID:
				return _builderData.unpurchasedItemWeight;
			case RECENT_BUCKET_ID:
				return _builderData.recentItemWeight;
			default:
				return 0;
		}
	}

    /********************************
		VALIDATION
	********************************/
	public static bool	IsDataConfiguredForBuilderType(ProtoOrderTaskBuilder data)
	{
		return data.lockedItemWeight > 0 || data.recentItemWeight > 0 || data.unpurchasedItemWeight > 0;
	}
}
