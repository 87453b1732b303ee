/// <summary>
/// View model of the SpecialAnimalPurchaseConfirm dialog; its bindings are registered in ViewModelCacheManager.
/// </summary>
public class SpecialAnimalPurchaseConfirm : ViewModelBase
{
}
