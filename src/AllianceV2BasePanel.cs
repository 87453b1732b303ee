using System;
using System.Collections.Generic;
using System.Linq;
using Legacy.Wellezo.Zdk.GuildsV2;

/// <summary>
/// One panel of the alliance screen. The manager dialog sets Manager on every panel when it wakes
/// and calls Refresh when the panel's tab is shown.
/// </summary>
public class AllianceV2BasePanel : UnityEngine.MonoBehaviour
{
	public AllianceV2ManagerDialog Manager;

	public virtual void Refresh()
	{
	}

	/// <summary>
	/// Hands one fetched page of alliances to the streaming panel. A fatal error is left to the
	/// manager; any other failure shows the error dialog and does not call back.
	/// </summary>
	protected void ProcessStreamingPanelResults(CallbackArgs result, List<AllianceInfo> alliances,
	                                            int fetchOffset, int fetchLimit, SVStreamingScrollPanelDataManager.FetchDataCallback callback)
	{
		if (this == null || Manager == null || Manager.HandleFatalError(result))
		{
			return;
		}

		if (result.Result != Result.Success)
		{
			AllianceManager.ShowErrorResultDialog(result.ResponseCodeAsEnum, null);
			return;
		}

		if (callback != null)
		{
			List<object> dataList = (alliances == null) ? new List<object>() : new List<object>(alliances.Cast<System.Object>());
			callback(fetchOffset, fetchLimit, dataList);
		}
	}
}
