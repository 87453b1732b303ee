/*
 * Keeps a merchant's offer list at a fixed number of bundle offers and of single offers, topping
 * each group up or trimming it at random, then reorders the list and renumbers every offer.
 * RefreshOffers drives the work: bundle offers come from the pool that BuildOfferPool returns,
 * single offers from GetNewOffer, and every new offer must pass ValidateOffer before it is added.
 * ValidateOffer reads the live _merchantOffers list, so each offer added in a loop counts against
 * the cap and the duplicate check for the next one. Single offers built here have their bonus and
 * xpBonus cleared.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class BundleMerchantComponent : MerchantManagerComponent
{
	public int maxSingleItems = 3;
	public int maxBundleItems = 2;

	public override void RefreshOffers()
	{
		var offerPool = BuildOfferPool(true);
		// The groups are split once, from the list as it stands before any add or remove, and the
		// loops below size their work from these counts.
		var bundleOffers = _merchantOffers.FindAll(n => n.sourceType == MerchantManager.SourceType.bundle);
		var singleOffers = _merchantOffers.FindAll(n => n.sourceType != MerchantManager.SourceType.bundle);

		//Remove random offers above the max count
		if (bundleOffers.Count >= maxBundleItems) {
			// At exactly the cap this gives 0, so nothing is removed. Example: 4 bundles with a
			// cap of 2 means 2 random removals.
			int remCount = bundleOffers.Count - maxBundleItems;
			for (int i = 0; i < remCount; ++i) {
				_merchantOffers.Remove(bundleOffers.ElementAt(UnityEngine.Random.Range(0, bundleOffers.Count() - 1)));
			}
		} else {
			//Add offers up to the max count
			int addCount = maxBundleItems - bundleOffers.Count;
			for (int i = 0; i < addCount; ++i) {
				// Returns null once every bundle in the pool is already offered, so fewer than
				// addCount offers may be added.
				MerchantOffer newOffer = GetNewBundleOffer(offerPool);
				if (newOffer != null && ValidateOffer(newOffer)) {
					_merchantOffers.Add(newOffer);
				}
			}
		}

		//Remove random offers above the max count
		if (singleOffers.Count >= maxSingleItems) {
			int remCount = singleOffers.Count - maxSingleItems;
			for (int i = 0; i < remCount; ++i) {
				_merchantOffers.Remove(singleOffers.ElementAt(UnityEngine.Random.Range(0, singleOffers.Count() - 1)));
			}
		} else {
			//Add offers up to the max count
			int addCount = maxSingleItems - singleOffers.Count;
			for (int i = 0; i < addCount; ++i) {
				MerchantOffer newOffer = GetNewOffer();
				if (newOffer != null && ValidateOffer(newOffer)) {
					_merchantOffers.Add(newOffer);
				}
			}
		}

		// Indices are written after sorting, so each offer's index matches its position in the
		// final list.
		SortOffers();

		for (int i = 0; i < _merchantOffers.Count; i++) {
			_merchantOffers[i].index = i;
		}
	}

	//Only returns offers we don't have 
	private MerchantOffer GetNewBundleOffer(List<MerchantOffer> offers)
	{
		// Returns the first bundle in pool order whose id is not already offered. Example: with a
		// cap of 2 and no bundles, the first call picks the pool's first bundle; once it is added,
		// the second call skips it and takes the next.
		foreach (MerchantOffer po in offers) {
			if (po.sourceType == MerchantManager.SourceType.bundle &&
					_merchantOffers.Count(n => n.id == po.id) == 0) {
				return po;
			}
		}

		return null;
	}

	protected override bool ValidateOffer(MerchantOffer offer)
	{
		switch (offer.sourceType) {
			case MerchantManager.SourceType.bundle: {
				var bundleCount = _merchantOffers.Count(n => n.sourceType == MerchantManager.SourceType.bundle);
				if (bundleCount >= maxBundleItems) {
					return false;
				}
				break;
			}
			default: {
				// Only offers whose index is not -1 count toward the single cap.
				var singleCount = _merchantOffers.Count(n => n.index != -1 && n.sourceType != MerchantManager.SourceType.bundle);
				if (singleCount >= maxSingleItems) {
					return false;
				}
				break;
			}
		}

		//Check for duplicate
		if (_merchantOffers.Count(n => n.id == offer.id) > 0) {
			return false;
		}

		return true;
	}

	//Put bundles at the bottom of the special offer stack
	protected override void SortOffers()  {
		var largeOffers = new List<MerchantOffer>(0);
		var smallOffers = new List<MerchantOffer>(0);

		foreach (var offer in _merchantOffers) {
			// Offers with zero or one item go first and offers with several items go last, with
			// order kept inside each group.
			if (offer.items.Length <= 1) {
				largeOffers.Add(offer);
			} else {
				smallOffers.Add(offer);
			}
		}

		_merchantOffers = largeOffers.Concat(smallOffers).ToList();
	}

	protected override MerchantOffer BuildSingleOffer(ProtoInventoryItem item, ProtoMerchantSource source) {
		var offer = base.BuildSingleOffer(item, source);
		// Zeroing the bonuses after the base build means single offers from this merchant grant no
		// bonus or bonus XP.
		offer.bonus = 0;
		offer.xpBonus = 0;
		return offer;
	}
}
