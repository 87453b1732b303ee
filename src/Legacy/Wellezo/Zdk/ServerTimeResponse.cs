/*
 * Parses server-time replies and declares two small helpers. ServerTimeResponse maps a missing
 * response to OFFLINE and a JSON body to status fields plus a data hook.
 * ServerTimeGetTimestampResponse runs that base parse, then reads X-Timestamp from the headers
 * into a long. DeferredTrackCall pairs a callback name with its parameters, and WellezoAPI.SetUp
 * initializes the experiment and identity managers from the given client.
 */
using System;
using System.Collections.Generic;
using Legacy.Wellezo.Zdk.ZMiniJSON;

namespace Legacy.Wellezo.Zdk {
  public class ServerTimeResponse
  {
    public HTTP.Request request;
    public string status_code = null;
    public const string STATUS_CODE_OFFLINE = "OFFLINE";
    public string error_data = null;

    public virtual void ParseResponse(HTTP.Request inRequest) {
      request = inRequest;
      // Only a null response counts as offline here; a null Text or a body that is not a JSON
      // object leaves status_code and error_data unchanged, unlike the profanity-filter parser.
      if (null == request.response) {
        this.status_code = STATUS_CODE_OFFLINE;
        this.error_data = null;
      }
      else if (null != request.response.Text) {
        Dictionary<string, object> jsonDict = Json.Deserialize(request.response.Text) as Dictionary<string, object>;
        if (null != jsonDict)
          ParseJson(jsonDict);
      }
    }

    public void ParseJson(Dictionary<string, object> jsonDict) {
      status_code = WellezoUtil.GetOrDefault(jsonDict, "status_code", (string)null);
      error_data = WellezoUtil.GetOrDefault(jsonDict, "error_data", (string)null);

      Dictionary<string, object> jsonDataDict;
      WellezoUtil.TryGetValueOfType<Dictionary<string, object>>(jsonDict, "data", out jsonDataDict);
      ParseJsonData(jsonDataDict);
    }

    public virtual void ParseJsonData(Dictionary<string, object> jsonDataDict) {
      // override can fill in data
    }
  }

  public class ServerTimeGetTimestampResponse : ServerTimeResponse {
    public long timestamp = 0;

    /// <summary>
    /// The timestamp comes from a response header, not the JSON body, so it is read after the base
    /// parse. It ends up 0 when the headers are missing or the value is not a whole number; "12345"
    /// parses, but "17.5" fails and TryParse writes 0.
    /// </summary>
    public override void ParseResponse (HTTP.Request inRequest)
    {
      base.ParseResponse (inRequest);
      if (null != request.response) {
        // This call requires extra processing.
        HTTP.Headers headers = request.response.headers;
        if (null == headers) {
          SVDebugLog.SplunkLog("ServerTimeGetTimestampResponse.ParseResponse headers==null","","",false);
          return;
        }
        string timestampStr = request.response.headers.Get("X-Timestamp");
        if (!Int64.TryParse(timestampStr, out this.timestamp)) {
          SVDebugLog.SplunkLog("ServerTimeGetTimestampResponse.ParseResponse timestampStr="+timestampStr+" NOT LONG","","",false);
        }
      }
    }
  }

  public struct DeferredTrackCall {
    public string callback;
    public Dictionary<string, object> callbackParams;

    public DeferredTrackCall(string callback, Dictionary<string, object> callbackParams) {
      this.callback = callback;
      this.callbackParams = callbackParams;
    }
  }

  public class WellezoAPI {
    public WellezoAPI() {
    }

    /// <summary>
    /// The experiment manager is initialized before the identity manager, and both use the same
    /// client.
    /// </summary>
    public static void SetUp(DapiClientV2 dapi, WellezoUserKeyStore keyStore) {
      WellezoExperimentManager.Initialize(dapi);
      WellezoIdentityManager.Initialize(dapi);
    }
  }
}
