/*
 * Fills a card for an expired hero. Setup attaches the hero's visual with an idle animation,
 * applies a per-hero scale and localizes the description with the hero's name. ClosePanel closes
 * the host dialog, or this GameObject's own SVDialog when it has one.
 */
using UnityEngine;
using System.Collections.Generic;


public class TempFHCleanupMOTD : MonoBehaviour, IMotdData
{
	public SVLocLabel TitleLabel;
	public SVLocLabel DescriptionLabel;
	public GameObject Visual;

	public string[] scaleItemId;
	public float[] scaleValue;

	private string _itemId;

	public ProtoMotd MotdData { get; set; }
	public MotdMainDialog MotdMainDialog { get; set; }

	public void Setup(string expiredHeroId)
	{
		if (false == Application.isPlaying)
		{
			return;
		}

		if (string.IsNullOrEmpty(expiredHeroId))
		{
			return;
		}

		// Play mode and a non-empty id are both required; otherwise nothing is set up.
		_itemId = expiredHeroId;

		if (Visual != null)
		{
            UIHelper.RemoveAllChildren(Visual);
            UIHelper.AttachVisual(Visual, _itemId, "ui_idle_01");

			if (scaleItemId != null && scaleValue != null)
			{
				// scaleItemId and scaleValue are parallel arrays read up to the shorter length;
				// with ids a and b but one value, only a can be scaled, and the first match wins.
				for (int i=0; i<scaleItemId.Length && i<scaleValue.Length; ++i)
				{
					if (scaleItemId[i] == _itemId)
					{
						Visual.transform.localScale = Vector3.one * scaleValue[i];
						break;
					}
				}
			}
		}

		ProtoHero hero = SVProtoDatabase.GetDataByTypeAndId<ProtoHero>(_itemId);
		if (hero != null && DescriptionLabel != null)
		{
			var locTokens = new Dictionary<string, object>() { { "heroName", hero.GetItemNameToken() } };
			DescriptionLabel.Localize(locTokens);
		}
	}

	private void OnCloseClick()
	{
		ClosePanel();
	}

	public void ClosePanel()
	{
		SVDialog dialog = GetComponent<SVDialog>();
		if (dialog == null)
		{
			if (MotdMainDialog != null)
			{
				SVUIManager.Instance.CloseDialog(MotdMainDialog.gameObject);
			}
		} else
		{
			SVUIManager.Instance.CloseDialog(this.gameObject);
		}
	}
}
