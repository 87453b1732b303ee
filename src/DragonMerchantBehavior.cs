/// <summary>
/// The dragon merchant on the farm: open by its merchant's open expression (open when it has
/// none). It can bring the camera to itself and open its shop.
/// </summary>
public class DragonMerchantBehavior : MerchantBehavior
{
	public static DragonMerchantBehavior Instance { get; private set; }

	public override void Setup(string id)
	{
		base.Setup(id);
		Instance = this;
	}

	public bool IsDragonMerchantOpen()
	{
		return _data != null && _data.openExpression.EvaluateOrDefault(true);
	}

	/// <summary>The expression function "IsDragonMerchantOpen": false while there is no dragon merchant.</summary>
	public static object IsDragonMerchantOpen(ProtoExpressionEvalContext evalContext, object[] args)
	{
		return Instance != null && Instance.IsDragonMerchantOpen();
	}

	public void FocusCamera()
	{
		SVRtsCameraController.FocusCameraAt(transform.position, SVRtsCameraController.Instance.GetPerspectiveDistance(), null);
	}

	public void OpenMerchantDialog()
	{
		PopMerchantDialog();
	}
}
