public class CruiseShipManager
{
	public static CruiseShipManager Instance;
}
