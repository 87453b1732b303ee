using UnityEngine;

/// <summary>
/// A HUD counter of one resource: it holds the amount shown, writes it on its label, and gives
/// doobers the point they fly to.
/// </summary>
public class SVHudResourceDisplay : MonoBehaviour, ISVHudResourceDisplay
{
	public string ResourceName;

	public UILabel AmountLabel;

	public GameObject DooberAnchor;

	public int Amount { get; private set; }

	/// <summary>
	/// Shows totalAmount (the new count, deltaAmount being the change that led to it); a negative
	/// total means the amount shown now plus deltaAmount.
	/// </summary>
	public void SetDisplayAmount(string resource, int totalAmount, int deltaAmount)
	{
		if (!DisplaysResource(resource))
		{
			return;
		}
		Amount = totalAmount < 0 ? Amount + deltaAmount : totalAmount;
		if (AmountLabel != null)
		{
			AmountLabel.text = Amount.ToString();
		}
	}

	public bool DisplaysResource(string resourceName)
	{
		return ResourceName == resourceName;
	}

	public GameObject GetDooberAnchor()
	{
		return DooberAnchor != null ? DooberAnchor : gameObject;
	}

	public bool IsNotOnHUD()
	{
		return GetComponentInParent<SVHud>() == null;
	}
}
