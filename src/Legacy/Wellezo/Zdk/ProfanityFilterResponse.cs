/*
 * Turns a finished profanity-filter request into fields. A missing response or an empty body
 * becomes the OFFLINE status. Otherwise the JSON's status_code and error_data are read and its
 * data object goes to the ParseJsonData hook. IsProfaneIDResponse overrides that hook to fill its
 * token list, filtered text and profane flag.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Legacy.Wellezo.Zdk.ZMiniJSON;

namespace Legacy.Wellezo.Zdk {
  public class ProfanityFilterResponse
  {
    public HTTP.Request request;
    public string status_code = null;
    public const string STATUS_CODE_OFFLINE = "OFFLINE";
    public string error_data = null;

    public void ParseResponse(HTTP.Request inRequest) {
      request = inRequest;
      // An empty body is treated the same as no response, so callers can compare status_code with
      // STATUS_CODE_OFFLINE instead of inspecting the request.
      if ((null == request.response) || String.IsNullOrEmpty(request.response.Text)) {
        this.status_code = STATUS_CODE_OFFLINE;
        this.error_data = null;
      } else {
        Dictionary<string, object> jsonDict = Json.Deserialize(request.response.Text) as Dictionary<string, object>;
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

  public class IsProfaneIDResponse : ProfanityFilterResponse {
    public string[] profaneTokens = null;
    public string filtered = null;
    public bool profane = false;

    /// <summary>
    /// Each field's current value is passed as the fallback, so a key absent from data leaves the
    /// default in place; profaneTokens is replaced only when a list comes back.
    /// </summary>
    public override void ParseJsonData(Dictionary<string, object> jsonDataDict) {
      List<string> profaneTokensList = WellezoUtil.GetList<string>(jsonDataDict, "profaneTokens");
      if (null != profaneTokensList)
        profaneTokens = profaneTokensList.ToArray();
      filtered = WellezoUtil.GetOrDefault(jsonDataDict, "filtered", filtered);
      profane = WellezoUtil.GetOrDefault(jsonDataDict, "profane", profane);
    }
  }
}
