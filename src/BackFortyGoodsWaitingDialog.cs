/*
 * Shows a notice naming the web farm whose goods are waiting, filling its label once on Start, and
 * closes itself on any click.
 */
using UnityEngine;
using Legacy.Wellezo.Zdk.ZLocalization;

public class BackFortyGoodsWaitingDialog : MonoBehaviour
{	
	public UILabel descriptionLabel;
	
	private void Start()
	{
		descriptionLabel.text = ZLoc.T2("Dialogs", "backforty_goodswaiting_title", new object[]{"playerName",BackFortyManager.Instance.webFarmName});
	}
	
	private void OnClick()
	{
		SVUIManager.Instance.CloseDialog(gameObject);
	}
	
}
