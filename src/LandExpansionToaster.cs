using System;

/// <summary>
/// The toaster over a locked land expansion. OnView reports it shown for an expansion and
/// OnLandCrownBuyout each part of the expansion bought with the hard currency.
/// </summary>
public class LandExpansionToaster : SVToaster
{
	public delegate void BuythroughCallback(ProtoLandExpansion expansion);

	/// <summary>Raised for each resource bought with the hard currency: currency, cost, expansion, resource.</summary>
	public static event Action<string, int, ProtoLandExpansion, string> OnLandCrownBuyout;

	/// <summary>Raised when the toaster is shown for an expansion.</summary>
	public static event Action<ProtoLandExpansion> OnView;
}
