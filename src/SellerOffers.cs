using System.Collections.Generic;

/// <summary>A seller shown on the trading board with the offers they have up.</summary>
public class SellerOffers
{
	public string seller;
	public List<SeafarerOffer> offers;

	public SellerOffers(string seller, List<SeafarerOffer> offers)
	{
		this.seller = seller;
		this.offers = offers;
	}

	/// <summary>Keeps at most the first max offers.</summary>
	public void capOffers(int max)
	{
		if (offers != null && offers.Count > max)
		{
			offers.RemoveRange(max, offers.Count - max);
		}
	}
}
