/*
 * Cell view model holding one proto id, taken from the first model as a string. It exposes that
 * proto's name and market icon for binding. Both properties return an empty string when the id is
 * unset or no matching proto exists.
 */
using UnityEngine;

public class GenericMOTDItemCellViewModel : ViewModelBase
{
    private string _protoId = string.Empty;

    public override void Initialize(ViewModelBase parent, params object[] models)
    {
        // The base initialization runs once, but the proto id below is replaced on every call, so
        // a cell can be reused for another item.
        if (!IsInitialized)
        {
            base.Initialize(parent, models);
        }

        if (models != null && models.Length > 0)
        {
            _protoId = models[0].ToString();
        }
    }

    public string getItemName
    {
        get
        {
            if (!string.IsNullOrEmpty(_protoId))
            {
                ProtoData protoData = SVProtoDatabase.GetDataByTypeAndId<ProtoData>(_protoId);
                if (protoData != null)
                {
                    return protoData.GetItemName();
                }
            }
            return string.Empty;
        }
    }

    public string getIcon
    {
        get
        {
            if (!string.IsNullOrEmpty(_protoId))
            {
                // The icon comes from the market item interface, separately from the name lookup
                // above, so a proto can have a name but no icon.
                IProtoMarketItem protoData = SVProtoDatabase.GetDataByTypeAndId<IProtoMarketItem>(_protoId);
                if (protoData != null)
                {
                    return protoData.marketIcon;
                }
            }
            return string.Empty;
        }
    }
}
