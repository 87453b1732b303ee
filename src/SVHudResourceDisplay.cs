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

	/// <summary>Shows totalAmount plus deltaAmount; a negative total means the amount shown now.</summary>
	public void SetDisplayAmount(string resource, int totalAmount, int deltaAmount)
	{
		if (!DisplaysResource(resource))
		{
			return;
		}
		if (totalAmount < 0)
		{
			totalAmount = Amount;
		}
		Amount = totalAmount + deltaAmount;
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
