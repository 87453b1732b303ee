/*
 * Base for the content view models of the club dialog. It keeps the parent BeachClubDialog and
 * turns alliance query results into object lists for a streaming panel's fetch callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public abstract class BeachClubBaseContents : ViewModelBase
{

    protected BeachClubDialog _parentViewModel;

    protected void ProcessStreamingPanelResults(Legacy.Wellezo.Zdk.GuildsV2.CallbackArgs result, List<AllianceInfo> alliances,
                                                int fetchOffset, int fetchLimit, SVStreamingScrollPanelDataManager.FetchDataCallback callback)
    {
        // No callback is made when there is no parent dialog or when the parent handles the result
        // as fatal. On any other failure the error dialog is shown, again without a callback.
        if (_parentViewModel == null || _parentViewModel.HandleFatalError(result))
        {
            return;
        }

        if (result.Result != Legacy.Wellezo.Zdk.GuildsV2.Result.Success)
        {
            AllianceManager.ShowErrorResultDialog(result.ResponseCodeAsEnum);
            return;
        }

        if (callback != null)
        {
            // The alliances are copied into a list of objects because that is the type the
            // callback takes.
            List<Object> dataList = new List<object>(alliances.Cast<System.Object>());
            callback(fetchOffset, fetchLimit, dataList);
        }
    }

    public override void Initialize(ViewModelBase parent, params object[] models)
    {
        base.Initialize(parent, models);
        _parentViewModel = parent as BeachClubDialog;
    }

    public virtual void RefreshContents()
    {

    }

    public void CloseDialog()
    {
        if( _parentViewModel != null )
            SVUIManager.Instance.CloseDialog(_parentViewModel.gameObject);
    }

    public virtual void ViewClubInfo(AllianceInfo alliance)
    {
        // This requires Initialize to have found a BeachClubDialog parent.
        _parentViewModel.ViewClubInfo(alliance);
    }
}
