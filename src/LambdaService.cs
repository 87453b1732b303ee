/*
 * Wraps calls to a Lambda HTTP gateway for boosts and alliance cruise ships, and reports each
 * outcome through typed callbacks. A feature method builds its URL with FormatUrl, which may swap
 * the base URL per endpoint from a settings override, and then hands the body to ServiceCall.
 * ServiceCall checks the maintenance switch and the session, attaches auth and identity headers,
 * sends the request and passes on the raw result, or null on any early failure. CommonCallback
 * parses the response text into a ResponseContainer and wraps both in CallbackArgs, whose Result
 * separates network failures, server-method failures and success. UseAppAuthentication is shared
 * state that ServiceCall reads to choose the auth mode.
 */
using Legacy.Wellezo.Zdk;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using UnityEngine;
using Wellezo.Core.Net;
using Wellezo.Core.Util;
using Wellezo.Core.Tasks;
using Wellezo.Zdk.Services.Common;
using LambdaModel = Legacy.Wellezo.Zdk.LambdaModel;

using HttpHeaders = System.Collections.Generic.Dictionary<string, string>;
using HttpQuery = System.Collections.Generic.Dictionary<string, string>;
using URL = System.Collections.Generic.Dictionary<string, string>;

public static class LambdaService
{
#region Static Variables

    #region Properties

    /// <summary>
    /// When enabled, use App Authentication in HTTP headers instead of using User tokens
    /// </summary>
    public static bool UseAppAuthentication = false;
    
	private const string kLogGroup = "Lambda";
	
	public static bool FailEveryRequest = false;

	public static bool FailNextRequest = false;

	public static int SimulateLatencyMS = 0;

	private static bool TrackOrigination = false;
	
	private static bool DiagnoseAllCalls = true;

	private static bool DiagnoseFailedCalls = true;

	private static bool DiagnoseResponseHeaders = true;

    private static Dictionary<HTTP.Request, string> invokeTrace = new Dictionary<HTTP.Request, string>();

    /// <summary>
    /// Player id sent in the player-id header when UseAppAuthentication is set and there is no
    /// session; an empty value is ignored.
    /// </summary>
    public static string AppAuthPlayerId { get; set; }

    /// <summary>
    /// Prefers AppAuthPlayerId under app auth, then the current session's PlayerId, else null.
    /// ServiceCall reads this only when there is no session, so there it yields AppAuthPlayerId or
    /// null.
    /// </summary>
    private static string LocalPlayerId
    {
        get
        {
            if (UseAppAuthentication && !string.IsNullOrEmpty(AppAuthPlayerId))
            {
                return AppAuthPlayerId;
            }
            if (DapiClientV2.Singleton.CurrentSessionObject != null)
            {
                return DapiClientV2.Singleton.CurrentSessionObject.PlayerId;
            }
            return null;
        }
    }
	#endregion Properties

    #endregion Static Variables

    #region Result Codes
	public enum ResultCode : int
	{
		SUCCESS,
		OFFLINE,
		UNKNOWN
	}
    #endregion Result Codes

    #region Enums

    public enum Result
    {
        /// <summary>
        /// Network call was a success and the response container contains the requested data.
        /// </summary>
        Success = 0,

        /// <summary>
        /// Network call was a success, but the request itself failed on the server.
        /// </summary>
        MethodFail = 1,

        /// <summary>
        /// There was some sort of transport level failure and the request presumably never reached the server.
        /// </summary>
        NetworkFail = 2,
    }

    #endregion Enums
    #region Events
	
	/// <summary>
	/// Raised by ServiceCall with typeof(LambdaService) after the maintenance and client checks
	/// pass but before the session check, so it also fires for calls that then fail for lack of a
	/// session.
	/// </summary>
	public static event Action<Type> OnServiceCall;
	
	#endregion
    #region Classes

    /// <summary>
    /// The CruiseShip methods invoke this with null args when they short-circuit, so handlers must
    /// allow null.
    /// </summary>
    public delegate void Callback<T>(CallbackArgs<T> args) where T : ILoadJson, new();
    
    /// <summary>
    /// Args common to all callbacks for processing outcome of a request. Having this non-generic version
    /// lets users who don't care about the response data process some of the common information
    /// such as network status and http status code without having to worry about what type
    /// the response data is.
    /// </summary>
    public abstract class CallbackArgs
    {
        /// <summary>
        /// HttpStatus stays 0 when there is no result, request or response; the derived constructor
        /// later recomputes it from the response alone.
        /// </summary>
        protected CallbackArgs(ServiceClientResult<string> result)
        {
            this.HttpResponse = (result != null) ? result.Response : null;
            this.HttpStatus = (result != null && result.Request != null && this.HttpResponse != null) ? this.HttpResponse.Status : 0;
        }

        /// <summary>
        /// Result of the entire operation. Success means that our network call succeeded and the response parsed correctly
        /// (but not necessarily that the server method was a success and returned data that we requested). NetworkFail
        /// means that something is very wrong with the network and we may be offline. MethodFail means that our network
        /// call succeeded, but what we asked the server was wrong or failed on the server's side of the equation.
        /// </summary>
        public Result Result { get; protected set; }

        /// <summary>
        /// Response object from the underlying http request. Will be
        /// null if there was a failure in the network transport
        /// (including no network).
        /// </summary>
        public IWebResponse HttpResponse { get; protected set; }

        /// <summary>
        /// HTTP status code for the service call. Even if the network call
        /// fails, HttpStatus will be 0 for convenience (as opposed to null)
        /// so this is always non-null.
        /// </summary>
        public int HttpStatus { get; protected set; }

        /// <summary>
        /// Status code from the response container. If the server method
        /// response is successful, this string will be "0". Any other
        /// value should be considered a failure and the listener will
        /// presumably turn around and generate that failure in the UI.
        /// </summary>
        public string ResponseStatusCode { get; protected set; }
    }

    /// <summary>
    /// Basically everything to do with the outcome of a lambda call except for 
    /// the returned data. That is generic and can be accessed from the ResponseContainer field.
    /// </summary>
    public class CallbackArgs<T> : CallbackArgs
        where T : ILoadJson, new()
    {
        public readonly LambdaModel.ResponseContainer<T> ResponseContainer;

        public CallbackArgs(ServiceClientResult<string> result, LambdaModel.ResponseContainer<T> rc)
            : base(result)
        {
            this.ResponseContainer = rc;
            // A missing response or container counts as NetworkFail first, and any status code
            // other than "0" is MethodFail. Example: a container with StatusCode "2" gives
            // MethodFail; a null result gives NetworkFail, even though ParseResponseContainer
            // supplies a container with "1".
            this.Result = (this.HttpResponse == null || rc == null) ? Result.NetworkFail :
                          (rc.StatusCode != "0") ? Result.MethodFail : Result.Success;

            // Unlike the base constructor, this skips the Request check, so a response with a null
            // Request still reports its status.
            this.HttpStatus = (this.HttpResponse != null) ? this.HttpResponse.Status : 0;
            this.ResponseStatusCode = (this.ResponseContainer != null) ? this.ResponseContainer.StatusCode : null;
        }

        /// <summary>
        /// Prefers the raw response text and falls back to short markers when the response or the
        /// container is missing.
        /// </summary>
        public override string ToString()
        {
			if (HttpResponse == null)
            {
                return "(no response)";
            }

            if (ResponseContainer == null)
            {
                return "(no data; HTTP status: " + HttpResponse.Status + ")";
            }

            return HttpResponse.Text;

        }
    }




    #endregion Classes

    #region Helper Methods

    #region Is Online
    /// <summary>
    /// Maintenance switch: an experiment variant above 0 turns off every ServiceCall; with no
    /// EosManager the service counts as on.
    /// </summary>
    public static bool IsServiceOff()
	{
		return (EosManager.Instance != null && EosManager.Instance.GetExperimentVariantAsInt("tt_maintenance_service_lambda") > 0);
	}

    #endregion Is Online

    /// <summary>
    /// If the LambdaBasePBREndpointMap setting is set and not "none", it holds ';'-separated entries of the form
    /// "HttpMethod:EndpointFormatString=ReplacementURL".
    /// Allows overriding of the Lambda gateway URL per endpoint when debugging.
    /// </summary>
    private static string FormatUrl(WebMethod method, string endpointFormat, params object[] replacements)
    {
		string baseUrl = WellezoConstants.LambdaUrl;
        var ProtoSetting = SVProtoDatabase.GetSetting("LambdaBasePBREndpointMap");
        if (ProtoSetting != null && ProtoSetting.stringValue.IsNotNullOrEmpty())
        {
            string overrides = ProtoSetting.stringValue;
            if (overrides.ToLower() != "none")
            {
                // Each entry is matched against the method's invariant string plus ":" plus the
                // unformatted endpointFormat, so keys hold placeholders rather than ids. A later
                // matching entry overrides an earlier one.
                string[] custom = overrides.Split(';');
                for (int i = 0; i < custom.Length; i++)
                {
                    // Only item[1], the text between the first and second '=', becomes the base;
                    // entries without '=' are skipped.
                    string[] item = custom[i].Split('=');
                    if (item.Length < 2)
                    {
                        continue;
                    }
                    if (WellezoConvert.ToStringInvariant(method) + ":" + endpointFormat == item[0])
                    baseUrl = item[1];
                }
            }
        }
        // Example: with base B, the format "cruiseships/app/{0}/guild/{1}/status" and ids 7 and 9
        // give "B/cruiseships/app/7/guild/9/status".
        return string.Format("{0}/{1}", baseUrl, string.Format(endpointFormat, replacements));
    }

    /// <summary>Common implementation for all service calls.</summary>
    private static void ServiceCall(WebMethod method, string url, Dictionary<string, object> payload, Action<ServiceClientResult<string>> callback) 
    {
        // Early exits pass null to the callback; CommonCallback turns a null result into
        // NetworkFail args.
        if (IsServiceOff())
        {
            if (callback != null)
            {
                callback(null);
            }
            return;
        }
        
        ServiceClientBase client = ZDKPackageManager.ServicesCommon.Client;
        if (client == null)
        {
            if (callback != null)
            {
                callback(null);
            }
            return;
        }
        
        if (OnServiceCall != null)
        {
            OnServiceCall(typeof(LambdaService));
        }

        Legacy.Wellezo.Zdk.WellezoUsersession userSession = DapiClientV2.Singleton.CurrentSessionObject;
        // Without a session only app auth can proceed. This guarantees userSession is non-null in
        // the user-token branch below, because useAppAuth can be false only when
        // UseAppAuthentication is false.
        if (userSession == null && !UseAppAuthentication)
        {
            if (callback != null)
            {
                callback(new ServiceClientResult<string>(TransportError.InternalError, null, null, "Current Session is null and not using App Auth", null, false));
            }
            return;
        }
        
        Dictionary<string, string> headers = new Dictionary<string, string>();
        bool useAppAuth = UseAppAuthentication;
        // A PlayerPrefs debug flag of 1 forces app auth for this call whatever
        // UseAppAuthentication says, and marks the request with a debug header.
        if (PlayerPrefs.GetInt("CruiseshipUseServerDebugMode", 0) == 1)
        {
            useAppAuth = true;
            headers.Add("Cruise-Debug-Mode", "true");
        }

        if (useAppAuth)
        {
            headers.Add("auth-type", "app");
            // App auth sends through the separate ServicesCommonAppAuth client.
            client = ZDKPackageManager.ServicesCommonAppAuth.Client;
        }
        else
        {
            headers.Add("Authorization", "Token " + userSession.SessionToken);
            headers.Add("auth-type", "user");
        }
		headers.Add("app-id", WellezoConstants.AppId);
        headers.Add("network-id", "24");
        // Identity headers get null values when there is no session, while player-id falls back to
        // LocalPlayerId. Each key is added only once, which Dictionary.Add requires.
        headers.Add("network-player-id", userSession != null ? WellezoConvert.ToStringInvariant(userSession.Zid) : null);
        headers.Add("zid", userSession != null ? WellezoConvert.ToStringInvariant(userSession.Zid) : null);
        headers.Add("player-id", userSession != null ? userSession.PlayerId : LocalPlayerId);
        headers.Add("Client-Id", ((int)WellezoConstants.ClientId).ToString());
        headers.Add("Eos-Environment", WellezoConstants.EosEnvironment);
        headers.Add("Eos-Attributes", EosManager.Instance != null ? EosManager.Instance.GetAttributesAsHeaderPayload() : null);

        try 
        {
            // Completion runs in the task continuation: faults and cancellations are logged with
            // the URL and reported as a null result, and success passes the raw string result on.
            client.SimpleRequestString(url, method, payload, headers)
                  .Callback((task) => {
                        if (task.IsFaulted)
                        {
                            SVDebugLog.SplunkLog("Lambda Request faulted: " + task.Exception + " fullUrl=" + url);
                            if (callback != null) 
                            {
                                callback(null);
                            }
                            return;
                        }
                        if (task.IsCanceled)
                        {
                            SVDebugLog.SplunkLog("Lambda Request cancelled fullUrl=" + url);
                            if (callback != null) 
                            {
                                callback(null);
                            }
                            return;
                        }
                        if (callback != null) 
                        {
                            try 
                            {
                                callback(task.Result);
                            }
                            catch (Exception e) 
                            {
                                // Callback exceptions are rethrown inside the continuation instead
                                // of being turned into a null result, so a failing handler is not
                                // called a second time.
                                throw e;
                            }
                        }
                  });
        } 
        catch (Exception e) 
        {
            // Covers exceptions thrown synchronously while starting the request; they surface as a
            // null result, like the other transport failures.
            if (callback != null) 
            {
                callback(null);
            }
            return;
        }
    }

    #region Handling of Responses

    /// <summary>
    /// Parses the response text; a missing or empty response yields a container with status code "1".
    /// </summary>
    private static LambdaModel.ResponseContainer<T> ParseResponseContainer<T>(ServiceClientResult<string> result) 
        where T : ILoadJson, new()
    {
        // A non-empty body is parsed whatever the HTTP status, so an error status that carries a
        // body can still yield MethodFail or Success.
        if (result != null && 
                result.Response != null && 
                String.IsNullOrEmpty(result.Response.Text) == false) 
        {
            return LambdaModel.ResponseContainer<T>.FromJson(result.Response.Text);
        } 
        else 
		{
            return new LambdaModel.ResponseContainer<T>()
            {
                StatusCode = "1"
            };
        }
    }


    /// <summary>
    /// Bridges ServiceCall's raw result to typed callbacks. It builds args even for a null result,
    /// so on this path the user callback always receives non-null args.
    /// </summary>
    private static void CommonCallback<T>(ServiceClientResult<string> result, Callback<T> callback)
        where T : ILoadJson, new()
    {
		LambdaModel.ResponseContainer<T> rc = ParseResponseContainer<T>(result);
        CallbackArgs<T> args = new CallbackArgs<T>(result, rc);

        if (callback != null)
            callback(args);
    }

    #endregion Handling of Responses
	
	#region Query Helpers
    /// <summary>
    /// Builds a query string in sb, prefixing the first argument with '?' and later ones with
    /// '&amp;', so sb must hold only the query. Null values are skipped; for example a=1, b=null,
    /// c=2 gives "?a=1&amp;c=2".
    /// </summary>
    private static void AppendQueryArg(StringBuilder sb, string key, object value)
    {
        if (value == null) return;

        if (sb.Length == 0) 
        {
            sb.AppendFormat("?{0}={1}", key, value);
        }
        else 
        {
            sb.AppendFormat("&{0}={1}", key, value);
        }
    }

    /// <summary>
    /// Same separator rule for an argument that renders its own query text through GetQuery; null
    /// arguments are skipped.
    /// </summary>
    private static void AppendQueryArg(StringBuilder sb, LambdaModel.IQueryArg arg)
    {
        if (arg == null) return;

        string param = arg.GetQuery();

        if (sb.Length == 0)
        {
            sb.AppendFormat("?{0}", param);
        }
        else 
        {
            sb.AppendFormat("&{0}", param);
        }
    }

    /// <summary>
    /// Appends the arguments in list order; a null or empty list leaves sb unchanged.
    /// </summary>
    private static void AppendQueryArg(StringBuilder sb, List<LambdaModel.IQueryArg> queryArgs)
    {
        if (queryArgs == null || queryArgs.Count <= 0) return;

        foreach (LambdaModel.IQueryArg queryArg in queryArgs)
        {
            AppendQueryArg(sb, queryArg);
        }
    }
	#endregion

    #endregion Helper Methods

    #region Boost

    /// <summary>
    /// Boost endpoints go straight to ServiceCall with no extra guard, so their callbacks always
    /// receive args.
    /// </summary>
    public static class Boost
    {
        public static void SendBoost(string boostId, Callback<LambdaModel.BoostResponseModel> callback)
        {
            // The body carries the boost id and a meta object holding the farm name and player
            // level, both read at call time.
            Dictionary<string, object> body = new Dictionary<string, object>();
            body["boostId"] = boostId;
            Dictionary<string, object> meta = new Dictionary<string, object>();
            meta["playerName"] = SocialManager.Instance.FarmName;
            meta["playerLevel"] = SVLevelManager.Instance.Level;
            body["meta"] = meta;


            ServiceCall(WebMethod.Put, FormatUrl(WebMethod.Put, "boost/"), body,
                (request) =>
                {
                    CommonCallback(request, callback);
                });
        }
    }
    #endregion

    #region CruiseShip
    /// <summary>
    /// Cruise ship endpoints scoped to the app and the player's current alliance. Each method first
    /// checks the cruise-ship switch and the alliance, and if either fails it calls the user
    /// callback with null instead of args, without touching the network.
    /// </summary>
    public static class CruiseShip
    {
		/// <summary>
		/// A separate experiment-driven switch for cruise ships only, checked before the general
		/// Lambda switch in ServiceCall.
		/// </summary>
		public static bool IsCruiseShipServiceOff()
		{
			return (EosManager.Instance != null && EosManager.Instance.GetExperimentVariantAsInt("tt_maintenance_service_cruiseships") > 0);
		}
		
        public static void GetCruiseStatus(Callback<LambdaModel.CruiseShipStatusResponseModel> callback)
        {
			if (IsCruiseShipServiceOff())
			{ 
				if (callback != null)
				{
					callback(null);
				}
				return;
			}
			
            if (AllianceManager.CurrentAlliance == null)
            {
				if (callback != null)
				{
					callback(null);
				}
				return;
            }

            // GET with no body; the URL carries the app id and the alliance id.
            ServiceCall(WebMethod.Get, FormatUrl(WebMethod.Get, "cruiseships/app/{0}/guild/{1}/status",
                                                             WellezoConstants.AppId, AllianceManager.CurrentAlliance.Id),
                                                             null,
                (request) =>
                {
                    CommonCallback<LambdaModel.CruiseShipStatusResponseModel>(request, callback);
                });
        }
        public static void GenerateMoreOrders(string cruiseId, int amount, LambdaService.Callback<LambdaModel.GenericDataModel> callback)
        {
			if (IsCruiseShipServiceOff())
			{ 
				if (callback != null)
				{
					callback(null);
				}
				return;
			}			
			
            if (AllianceManager.CurrentAlliance == null)
            {
				if (callback != null)
				{
					callback(null);
				}
				return;
            }
            Dictionary<string, object> body = new Dictionary<string, object>();
            // The PUT body carries only the requested number of orders.
            body["amount"] = amount;
            
            ServiceCall(WebMethod.Put, FormatUrl(WebMethod.Put, "cruiseships/app/{0}/guild/{1}/orders",
                                                             WellezoConstants.AppId, AllianceManager.CurrentAlliance.Id),
                                                             body,
                (request) =>
                {
                    CommonCallback(request, callback);
                });
        }

        public static void SkipOrder(string orderId, Callback<LambdaModel.GenericDataModel> callback)
        {
			if (IsCruiseShipServiceOff())
			{ 
				if (callback != null)
				{
					callback(null);
				}
				return;
			}
			
            if (AllianceManager.CurrentAlliance == null)
            {
				if (callback != null)
				{
					callback(null);
				}
				return;
            }
            
            // Skipping an order posts to that order's cancel endpoint, with no body.
            ServiceCall(WebMethod.Post, FormatUrl(WebMethod.Post, "cruiseships/app/{0}/guild/{1}/order/{2}/cancel", WellezoConstants.AppId, AllianceManager.CurrentAlliance.Id, orderId), null,
            (request) =>
            {
                CommonCallback(request, callback);
            });
        }

        public static void TrashOrder(string orderId, Callback<LambdaModel.GenericDataModel> callback)
        {
			if (IsCruiseShipServiceOff())
			{ 
				if (callback != null)
				{
					callback(null);
				}
				return;
			}
			
            if (AllianceManager.CurrentAlliance == null)
            {
				if (callback != null)
				{
					callback(null);
				}
				return;
            }
            
            // Posts to the order's trash endpoint, with no body.
            ServiceCall(WebMethod.Post, FormatUrl(WebMethod.Post, "cruiseships/app/{0}/guild/{1}/order/{2}/trash", WellezoConstants.AppId, AllianceManager.CurrentAlliance.Id, orderId), null,
            (request) =>
            {
                CommonCallback(request, callback);
            });
        }

        public static void ClaimOrder(string orderId, LambdaService.Callback<LambdaModel.GenericDataModel> callback)
        {
			if (IsCruiseShipServiceOff())
			{ 
				if (callback != null)
				{
					callback(null);
				}
				return;
			}
			
            if (AllianceManager.CurrentAlliance == null)
            {
				if (callback != null)
				{
					callback(null);
				}
				return;
            }
            
            // Posts to the order's claim endpoint, with no body.
            ServiceCall(WebMethod.Post, FormatUrl(WebMethod.Post, "cruiseships/app/{0}/guild/{1}/order/{2}/claim", WellezoConstants.AppId, AllianceManager.CurrentAlliance.Id, orderId), null,
            (request) =>
            {
                CommonCallback(request, callback);
            });
        }

        public static void CompleteOrder(string orderId, LambdaService.Callback<LambdaModel.CruiseShipCompleteResponseModel> callback)
        {
			if (IsCruiseShipServiceOff())
			{ 
				if (callback != null)
				{
					callback(null);
				}
				return;
			}
			
            if (AllianceManager.CurrentAlliance == null)
            {
				if (callback != null)
				{
					callback(null);
				}
				return;
            }
            
            // Posts to the order's complete endpoint; the response is parsed as
            // CruiseShipCompleteResponseModel.
            ServiceCall(WebMethod.Post, FormatUrl(WebMethod.Post, "cruiseships/app/{0}/guild/{1}/order/{2}/complete", WellezoConstants.AppId, AllianceManager.CurrentAlliance.Id, orderId), null,
            (request) =>
            {
                CommonCallback(request, callback);
            });
        }

        public static void CompleteFTUEOrder(LambdaService.Callback<LambdaModel.GenericDataModel> callback)
        {
			if (IsCruiseShipServiceOff())
			{ 
				if (callback != null)
				{
					callback(null);
				}
				return;
			}
			
            if (AllianceManager.CurrentAlliance == null)
            {
				if (callback != null)
				{
					callback(null);
				}
				return;
            }
            
            // Posts to the alliance-level ftuecomplete endpoint; no order id is involved.
            ServiceCall(WebMethod.Post, FormatUrl(WebMethod.Post, "cruiseships/app/{0}/guild/{1}/ftuecomplete", WellezoConstants.AppId, AllianceManager.CurrentAlliance.Id), null,
            (request) =>
            {
                CommonCallback(request, callback);
            });
        }

        public static void Finalize(string cruiseId, LambdaService.Callback<LambdaModel.GenericDataModel> callback)
        {
			if (IsCruiseShipServiceOff())
			{ 
				if (callback != null)
				{
					callback(null);
				}
				return;
			}
			
            if (AllianceManager.CurrentAlliance == null)
            {
				if (callback != null)
				{
					callback(null);
				}
				return;
            }
            
            // Targets one cruise by cruiseId rather than an order.
            ServiceCall(WebMethod.Post, FormatUrl(WebMethod.Post, "cruiseships/app/{0}/guild/{1}/cruise/{2}/finalize", WellezoConstants.AppId, AllianceManager.CurrentAlliance.Id, cruiseId), null,
            (request) =>
            {
                CommonCallback(request, callback);
            });
        }


    }
    #endregion CruiseShip
}
