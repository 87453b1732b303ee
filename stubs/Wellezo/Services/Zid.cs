// Stands in for the maker's player identifiers (Wellezo.Zdk.Services.Common): a network user id
// (Zid) and a player id (Pid), each held as text.
namespace Wellezo.Zdk.Services.Common
{
	public class Zid
	{
		public Zid(string value)
		{
			Value = value;
		}

		public string Value { get; private set; }

		public override string ToString()
		{
			return Value;
		}
	}
}

namespace Wellezo.Zdk.Services.Common
{
	public class Pid
	{
		public Pid(string value)
		{
			Value = value;
		}

		public string Value { get; private set; }

		public override string ToString()
		{
			return Value;
		}
	}
}
