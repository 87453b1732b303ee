// Stands in for the maker's social graph service data (Wellezo.Zdk.Services.Graph): the records of
// a friend bond, a block, and friend invites sent and received, and the results of invite and
// block calls.
namespace Wellezo.Zdk.Services.Graph
{
	using Wellezo.Zdk.Services.Common;

	public abstract class GraphServiceDataCommon
	{
	}

	public class Bond : GraphServiceDataCommon
	{
		public Bond(Pid with)
		{
			With = with;
		}

		public Pid With { get; private set; }
	}

	public class Block : GraphServiceDataCommon
	{
		public Block(Pid playerId)
		{
			PlayerId = playerId;
		}

		public Pid PlayerId { get; private set; }
	}

	public class IncomingInvite : GraphServiceDataCommon
	{
		public IncomingInvite(Pid from)
		{
			From = from;
		}

		public Pid From { get; private set; }
	}

	public class OutgoingInvite : GraphServiceDataCommon
	{
		public OutgoingInvite(Pid to)
		{
			To = to;
		}

		public Pid To { get; private set; }
	}

	public enum GraphServiceError
	{
		Unknown,
		PlayerIdNotFound,
		FailedPrecondition
	}

	public class GraphErrorInfo
	{
		public GraphErrorInfo(GraphServiceError error, string message)
		{
			Error = error;
			Message = message;
		}

		public GraphServiceError Error { get; private set; }
		public string Message { get; private set; }
	}

	// The result of an invite call: null ErrorInfo where it succeeded.
	public class SendInviteResult
	{
		public SendInviteResult(GraphErrorInfo errorInfo)
		{
			ErrorInfo = errorInfo;
		}

		public GraphErrorInfo ErrorInfo { get; private set; }
	}

	public class BlockPlayerResult
	{
	}
}
