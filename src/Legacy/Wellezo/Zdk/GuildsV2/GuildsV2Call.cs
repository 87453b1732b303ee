using System;
using Legacy.Wellezo.Zdk.GuildsModelV2;
using Service = Wellezo.Zdk.Services.Common.GuildsV2;

namespace Legacy.Wellezo.Zdk.GuildsV2
{
	/// <summary>
	/// Sends one call to the guild service as the signed-in player and answers the callback with the
	/// reply loaded into T. Without a session the call does not go out and answers NetworkFail.
	/// </summary>
	internal static class GuildsV2Call
	{
		public static void Send<T>(Func<string, Service.Reply> call, Callback<T> callback) where T : ILoadJson, new()
		{
			WellezoUsersession session = DapiClientV2.Singleton.CurrentSessionObject;
			CallbackArgs<T> args;
			if (session == null || string.IsNullOrEmpty(session.PlayerId))
			{
				args = new CallbackArgs<T>("no session");
				args.Result = Result.NetworkFail;
				args.ResponseCodeAsEnum = ResultCode.OFFLINE;
			}
			else
			{
				Service.Reply reply = call(session.PlayerId);
				args = new CallbackArgs<T>(reply.Code);
				args.ResponseCodeAsEnum = (ResultCode)Enum.Parse(typeof(ResultCode), reply.Code);
				args.ResponseContainer = reply.Data == null ? null : ResponseContainer<T>.FromJson(reply.Data);
				args.Result = reply.Data != null && args.ResponseContainer != null ? Result.Success : Result.MethodFail;
				if (reply.Data != null && args.ResponseContainer == null)
				{
					args.ResponseCodeAsEnum = ResultCode.PLAYER_DATA_IS_BAD;
				}
			}
			if (callback != null)
			{
				callback(args);
			}
		}
	}
}
