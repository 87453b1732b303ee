/*
 * Fetches the server's clock. GetTimestamp sends a single GET and hands the finished request to a
 * ServerTimeGetTimestampResponse, which reads the time from the response headers before the
 * caller's callback runs.
 */
using System;

namespace Legacy.Wellezo.Zdk {
  public static class ServerTime {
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
    /// Unlike the profanity-filter call, this attaches no session token and does not apply the
    /// static failure or latency flags.
    /// </summary>
    private static void ServiceCall(Action<HTTP.Request> callback) {
      string fullUrl = "http://api.example";
      var request = new HTTP.Request("get", fullUrl);
      request.headers.Add("x-request-timestamp", "1");
      request.Send(callback);
    }
    #endregion service_call

    #region get_timestamp
    public static void GetTimestamp(Action<ServerTimeGetTimestampResponse> callback) {
      ServiceCall(request => {
        ServerTimeGetTimestampResponse response = new ServerTimeGetTimestampResponse();
        response.ParseResponse(request);
        callback(response);
      });
    }
    #endregion get_timestamp
  }
}
