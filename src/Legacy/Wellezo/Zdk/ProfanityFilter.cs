/*
 * Sends authenticated HTTP requests to the profanity-filter service and turns each reply into an
 * IsProfaneIDResponse for the caller's callback. IsProfaneID builds an escaped query, and
 * ServiceCall adds the session token, an optional JSON body and the test hooks from the static
 * flags. The wrapped callback then parses the finished request. The flags are static, so they
 * affect every call made in the process.
 */
using System;
using System.Text;

namespace Legacy.Wellezo.Zdk {
  public static class ProfanityFilter
  {
    #region constants
    public const bool DiagnoseAllCalls = false;
    public const bool DiagnoseFailedCalls = false;
    public const bool DiagnoseResponseHeaders = false;
    public static bool FailEveryRequest = false;
    public static bool FailNextRequest = false;
    public static int SimulateLatencyMS = 0;
    #endregion constants

    #region service_call
    /// <summary>
    /// With no current session the callback runs at once on a request that was never sent, and no
    /// authorization header, body or test hook is applied.
    /// </summary>
    private static void ServiceCall(string method, string pathAndQuery, string payload, Action<HTTP.Request> callback) {
      string fullUrl = String.Format("{0}/{1}", WellezoConstants.ProfanityFilterUrl, pathAndQuery);
      var request = new HTTP.Request(method, fullUrl);
      WellezoUsersession usersession = DapiClientV2.Singleton.CurrentSessionObject;
      if (null == usersession) {
        callback(request);
        return;
      }
      request.headers.Add("Authorization", "Token " + usersession.SessionToken);
      if (null != payload) {
        request.headers.Add("Content-Type", "application/json");
        request.bytes = Encoding.UTF8.GetBytes(payload);
      }
      if (SimulateLatencyMS > 0)
        request.artificialLatencyMilliseconds = SimulateLatencyMS;
      // FailNextRequest is cleared as soon as it marks a request, so it fails exactly one request
      // that gets this far; FailEveryRequest stays set until it is changed.
      if (FailEveryRequest || FailNextRequest) {
        request.artificialFailure = true;
        FailNextRequest = false;
      }
      request.Send(callback);
    }
    #endregion service_call

    #region isProfaneID
    public static void IsProfaneID(string id, Action<IsProfaneIDResponse> callback, string languageCodes = null) {
      // Both values are escaped so that characters such as & or = in an id cannot break the query;
      // for example, id "a b" becomes isProfaneID?id=a%20b.
      string pathAndQuery = "isProfaneID?id=" + Uri.EscapeDataString(id);
      if (null != languageCodes)
        pathAndQuery += "&languageCodes=" + Uri.EscapeDataString(languageCodes);
      ServiceCall("get", pathAndQuery, null, request => {
        IsProfaneIDResponse response = new IsProfaneIDResponse();
        response.ParseResponse(request);
        callback(response);
      });
    }
    #endregion isProfaneID
  }
}
