using UnityEngine;
using System.Collections;
using System.Collections.Generic;


/// <summary>
/// Splits the pool into buckets, rolls one bucket, and hands only that bucket's sources to the
/// inner builder.
/// </summary>
public abstract class BucketedTaskBuilderBase : AbstractTaskBuilderDecorator
{
	// set during build
	protected SODictionary<OrderItemSourcePool> 	_itemPoolBuckets;
	
	/********************************
		INITIALIZATION	
	********************************/
	public BucketedTaskBuilderBase(ProtoOrderTaskBuilder builderData, AbstractOrderTaskBuilder internalBuilder) : base(builderData, internalBuilder)
	{
		
	}
	
	public override OrderTask	BuildTask(OrderItemSourcePool itemPool)
	{
		// Sort our item sources into buckets

		_itemPoolBuckets = itemPool.GetBucketedSubsets(GetBucketForSource);		
		
		
		// Roll to see what bucket we should use
		// if the chosen bucket has no items we return null
		
		string bucketId = ChooseBucket(_itemPoolBuckets.Keys);
		
		// An empty bucket set gives an empty id, which is not a key here, so no task is built.
		if (!_itemPoolBuckets.ContainsKey(bucketId))
		{
			// our chosen bucket had no items
			return null;
		}
		else
		{
			// Rinse / repeat
			OrderItemSourcePool poolForBucket = _itemPoolBuckets[bucketId];
			return _internalBuilder.BuildTask(poolForBucket);			
		}
	}
	
	
	/********************************
		ABSTRACT	
	********************************/
	protected abstract string	GetBucketForSource(ProtoOrderItemSource source);
	
	protected abstract string	ChooseBucket(ICollection<string> validBuckets);
}
