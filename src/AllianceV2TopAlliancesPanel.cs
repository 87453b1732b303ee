/// <summary>
/// Fetches the top alliances for CurrentSortType, always asking AllianceManager for 10 of them.
/// fetchOffset and fetchLimit are not sent with the query; they only go to
/// ProcessStreamingPanelResults.
/// </summary>
public class AllianceV2TopAlliancesPanel : AllianceV2BrowsePanel
{
  
    override public void PerformFetch(int fetchOffset, 
                                     int fetchLimit,
                                     SVStreamingScrollPanelDataManager.FetchDataCallback callback)
    {
        AllianceManager.GetTopAlliances(CurrentSortType,
                                        10,
                                        (result, list) => ProcessStreamingPanelResults(result, list, fetchOffset, fetchLimit, callback));
    }

    
}
