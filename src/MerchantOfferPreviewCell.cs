using UnityEngine;

/// <summary>
/// A locked cell of the lighthouse merchant's wait dialog that previews the item of an offer to
/// come.
/// </summary>
public class MerchantOfferPreviewCell : MonoBehaviour
{
	public UISprite Icon;

	public void Setup(string itemId)
	{
		IProtoItem item = SVProtoDatabase.GetDataByTypeAndId<IProtoItem>(itemId);
		UIHelper.SetIcon(item != null ? item.icon : null, Icon);
	}
}
