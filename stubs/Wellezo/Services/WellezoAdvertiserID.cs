// Stands in for the maker's SDK advertiser-id holder (Wellezo.Zdk.WellezoAdvertiserID): the
// device's advertising id; this device has none.
namespace Wellezo.Zdk
{
	public static class WellezoAdvertiserID
	{
	}
}
