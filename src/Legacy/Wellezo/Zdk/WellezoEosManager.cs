using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Wellezo.Core.Net;
using Wellezo.Core.Tasks;
using Wellezo.Zdk.Services.Common;

namespace Legacy.Wellezo.Zdk
{
	/**
	 * \addtogroup ZDK DAPI
	 * @{
	 */
	public static class WellezoEosManager
	{
		public const string ERROR_EXP_NOT_EXIST = "EXPERIMENT_DOES_NOT_EXIST";
		/// <summary>
		/// This limits GetExperiments to 3 blocking attempts in total, counting the first.
		/// </summary>
		private const int GET_EXPERIMENTS_MAX_ATTEMPT = 3;
		/// <summary>
		/// This is the per-attempt wait in the units of SVTime.CurrentUnix, compared against the
		/// current Unix time.
		/// </summary>
		private const int GET_EXPERIMENTS_TIMEOUT = 10;

		/**
		 * Makes a request to get the assignment for the player based on the experiments for the app
		 *
		 * \param[in] experiments A list of experiments that the player is a part of
		 * \param[in] attributes Custom attributes you would like to target for when a player request for an experiment.
		 * \param[in] assignmentsReceivedCallback An http request response handler to process responses on completion of the http request
		 *
		 * \return True if the call was made, false if errored out
		 */
		public static bool GetAssignments(List<Dictionary<string, object>> experiments, Dictionary<string, string> attributes = null, Action<ServiceClientResult<string>> assignmentsReceivedCallback = null)
		{
			string endpoint = "optimize/v3/assignments";
			// Without a session that has a player id, nothing is sent and the callback is never
			// called. Callers must check the false return.
			if (DapiClientV2.Singleton.CurrentSessionObject == null || string.IsNullOrEmpty(DapiClientV2.Singleton.CurrentSessionObject.PlayerId))
			{
				return false;
			}

			WellezoUsersession session = DapiClientV2.Singleton.CurrentSessionObject;

			Dictionary<string, object> argumentDict = new Dictionary<string, object>
			{
				{ "appId", WellezoConstants.AppId },
				{ "clientId", (int)WellezoConstants.ClientId },
				{ "playerId", session.PlayerId },
				{ "zid", session.Zid },
				{ "assignments", experiments },
				{ "environment", WellezoConstants.EosEnvironment }
			};

			if(attributes != null)
			{
				argumentDict.Add("attributes", attributes);
			}

			// The request is asynchronous. A true return only means it was queued, not that it
			// succeeded.
			ServiceCall(WebMethod.Post, endpoint, argumentDict, assignmentsReceivedCallback);
			return true;
		}

		/**
		 * Provides a list of experiments that an app can participated in
		 *
		 * \param[in] details If we should requested more details about the experiment (default: true)
		 *
		 * \return The http response, or null if it was sent asynchronously or no response arrived
		 */
		public static HTTP.Response GetExperiments(bool details = true, string appId = null, Action<HTTP.Request> callback = null, int attempt = 1)
		{
			// This method will be called max 3 times
			if (attempt > GET_EXPERIMENTS_MAX_ATTEMPT)
			{
				return null;
			}
			
			if (appId == null)
			{
				appId = WellezoConstants.AppId;
			}

			AppInfo info = AppInfo.Get(appId);
			WellezoUsersession playerSession = DapiClientV2.Singleton.CurrentSessionObject;

			// This endpoint uses app-secret authorization, not the user session token that
			// ServiceCall uses.
			var authentication = info.Secret;

			string query = "?appId="+appId;
			if (details)
			{
				query += "&details=true";
			}

			string uri = "https://api.gamestudio.example/optimize/v3/experiments" + query;
			var request = new HTTP.Request("get", uri);
			request.headers.Add("Authorization", "as|" + appId + "|" + authentication);
			request.headers.Add("Content-Type", "application/json");

			if (callback != null)
			{
				// With a callback, the request is sent asynchronously and the method returns null
				// at once.
				request.Send(callback);
			}
			else
			{
				// Without a callback, the thread busy-waits until the response arrives or the wait
				// ends. This blocks whichever thread calls it for up to GET_EXPERIMENTS_TIMEOUT
				// per attempt.
				long retryTime = SVTime.CurrentUnix() + GET_EXPERIMENTS_TIMEOUT;
				request.Send();
				while (!request.isDone && SVTime.CurrentUnix() < retryTime) { }
				// A missing response is retried recursively. After the third attempt the result is
				// null.
				if (request.response != null)
				{
					return request.response;
				}
				else
				{
					// Call again
					return GetExperiments(details, appId, null, attempt + 1);
				}
			}

			return null;
		}

		/**
		 * Make a log events Eos endpoint request.
		 *
		 * \param[in] events: List of events to log
		 * \param[in] attributes: Custom attributes you would like to target for when a player request for an experiment.
		 * \param[in] logEventsCallback: Handler for the response of the log events request
		 *
		 * \return True if the call was made, false if errored out
		 */
		public static bool LogEvents(IEnumerable<Dictionary<string, object>> events, Dictionary<string, string> attributes = null, Action<ServiceClientResult<string>> logEventsCallback = null)
		{

			string endpoint = "optimize/v3/events";
			if (DapiClientV2.Singleton.CurrentSessionObject == null || string.IsNullOrEmpty(DapiClientV2.Singleton.CurrentSessionObject.PlayerId))
			{
				return false;
			}
			WellezoUsersession session = DapiClientV2.Singleton.CurrentSessionObject;

			// The events are copied into a List<object> so the payload holds a concrete list
			// rather than the caller's enumerable. A null events argument throws here.
			var eventList = new List<object>(0);

			foreach (Dictionary<string, object> eventData in events)
			{
				eventList.Add(eventData);
			}

			// Debug is always false, so it is always sent as false.
			bool debugMode = false;

			Dictionary<string, object> argumentDict = new Dictionary<string, object>
			{
				{ "appId", WellezoConstants.AppId },
				{ "clientId", (int)WellezoConstants.ClientId },
				{ "playerId", session.PlayerId },
				{ "debug", debugMode },
				{ "zid", session.Zid },
				{ "events", eventList },
				{ "environment", WellezoConstants.EosEnvironment }
			};

			if(attributes != null)
			{
				argumentDict.Add("attributes", attributes);
			}

			ServiceCall(WebMethod.Post, endpoint, argumentDict, logEventsCallback);
			return true;
		}

		private static void ServiceCall(WebMethod method, string url, Dictionary<string, object> payload, Action<ServiceClientResult<string>> callback)
		{
			ServiceClientBase serviceClient = ZDKPackageManager.ServicesCommon.Client;
			// With no service client configured, the callback gets null rather than an error
			// result. Callers must handle both.
			if(serviceClient == null)
			{
				if(callback != null)
				{
					callback(null);
				}
				return;
			}

			WellezoUsersession usersession = DapiClientV2.Singleton.CurrentSessionObject;
			if(usersession == null)
			{
				if(callback != null)
				{
					// This is the only early failure that reports a typed error result instead of
					// null.
					callback(new ServiceClientResult<string>(TransportError.InternalError, null, null, "Current Session is null and not using App Auth", null, false));
				}
				return;
			}

			Dictionary<string, string> headers = new Dictionary<string, string>();
			headers.Add("Authorization", "Token " + usersession.SessionToken);
			// Every request through here is authorized as the current user by its session token.
			headers.Add("Auth-Type", "user");;

			try
			{
				serviceClient.SimpleRequestString(url, method, payload, headers).Callback((Task<ServiceClientResult<string>> task) =>
				{
					if (task.IsFaulted)
					{
						// Faulted and cancelled tasks are logged and reported to the callback as
						// null.
						SVDebugLog.SplunkLog("Eos Request faulted: " + task.Exception + " fullUrl=" + url, string.Empty, string.Empty, false);

						if(callback != null)
						{
							callback(null);
						}

						return;
					}

					if (task.IsCanceled)
					{
						SVDebugLog.SplunkLog("Eos Request cancelled fullUrl=" + url, string.Empty, string.Empty, false);
						if(callback != null)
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
							// Rethrowing with throw e resets the exception's stack trace. The
							// exception also escapes the task continuation instead of reaching the
							// outer catch below.
							throw e;
						}
					}
				});
			}
			catch (Exception)
			{
				// This catch covers only exceptions thrown while starting the request. Exceptions
				// raised inside the continuation do not reach it.
				if(callback != null)
				{
					callback(null);
				}
			}
		}
	}
	/**@}*/
}
