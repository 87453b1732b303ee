public abstract class CruiseShipStateBase
{
}
