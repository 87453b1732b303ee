/*
 * Backs a dialog about an expired item identified by a single proto id. Initialize stores the id
 * as text. Each bound property looks that id up in the proto database under its own type to supply
 * the name, title and description keys, icon, visual or market category. A property falls back to
 * an empty string, false or the EVENT category when the id or the data is missing. OpenMarket
 * opens the market on the tab for that item's category.
 */
using UnityEngine;

public class ExpiredDialog : ViewModelBase
{
    private string _protoId;

    public override void Initialize(ViewModelBase parent, params object[] models)
    {
        base.Initialize(parent, models);

        // A null model array or a count other than one leaves the id unset, so every property
        // returns its fallback.
        if (models == null || models.Length != 1)
        {
            return;
        }

        // The model is stored through ToString, so an id passed as a string is kept unchanged.
        _protoId = models[0].ToString();
    }

    public string getProtoId
    {
        get
        {
            if (string.IsNullOrEmpty(_protoId))
                return string.Empty;

            return _protoId;
        }
    }

    public string getName
    {
        get
        {
            if (string.IsNullOrEmpty(_protoId))
                return string.Empty;

            ProtoData data = SVProtoDatabase.GetDataByTypeAndId<ProtoData>(_protoId);
            if (null != data)
                return data.GetItemName();

            return string.Empty;
        }
    }

    public string getTitle
    {
        get
        {
            // Returns the localization key for the title, not translated text; the same holds for
            // getDescription.
            if (!string.IsNullOrEmpty(_protoId))
            {
                ProtoData data = SVProtoDatabase.GetDataByTypeAndId<ProtoData>(_protoId);
                if (null != data)
                    return data.GetItemExpiredTitleKey();
            }

            return string.Empty;
        }
    }

    public string getDescription
    {
        get
        {
            if (!string.IsNullOrEmpty(_protoId))
            {
                ProtoData data = SVProtoDatabase.GetDataByTypeAndId<ProtoData>(_protoId);
                if (null != data)
                    return data.GetItemExpiredDescriptionKey();
            }

            return string.Empty;
        }
    }

    public bool show3DModel
    {
        get
        {
            if (!string.IsNullOrEmpty(_protoId))
            {
                // A hero always gets a 3D model. A mill gets one only when it has a non-empty UI
                // visual path.
                ProtoHero data = SVProtoDatabase.GetDataByTypeAndId<ProtoHero>(_protoId);
                if (null != data)
                    return true;

                ProtoMill protoMill = SVProtoDatabase.GetDataByTypeAndId<ProtoMill>(_protoId);
                if (protoMill != null && string.IsNullOrEmpty(protoMill.visualUI) == false)
                {
                    return true;
                }
            }

            return false;
        }
    }

    public string getIcon
    {
        get
        {
            if (!string.IsNullOrEmpty(_protoId))
            {
                IProtoMarketItem data = SVProtoDatabase.GetDataByTypeAndId<IProtoMarketItem>(_protoId);
                if (null != data)
                    return data.marketIcon;
            }
            return string.Empty;
        }
    }
    public string getUIVisual
    {
        get
        {
            if (!string.IsNullOrEmpty(_protoId))
            {
                IProtoVisual data = SVProtoDatabase.GetDataByTypeAndId<IProtoVisual>(_protoId);
                if (null != data)
                    return data.visualUI;
            }
            return string.Empty;
        }
    }
     
    public int itemMarketCategory
    {
        get
        {
            if (!string.IsNullOrEmpty(_protoId))
            {
                IProtoMarketItem data = SVProtoDatabase.GetDataByTypeAndId<IProtoMarketItem>(_protoId);
                if (null != data)
                    return (int)data.marketCategory;
            }
            // Items without market data fall back to the EVENT category, so OpenMarket then opens
            // the event tab.
            return (int)MarketCategory.EVENT;
        }
    }

    public void OpenMarket()
    {
        // The category passes through the int property and is cast back to MarketCategory for the
        // market call.
        int tab = itemMarketCategory;
        Market.OpenDialog((MarketCategory)tab);
    }
}
