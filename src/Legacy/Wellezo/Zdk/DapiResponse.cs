namespace Legacy.Wellezo.Zdk
{
	/// <summary>
	/// The answer to one DAPI call: the parsed JSON data, or an error and its message.
	/// </summary>
	public class DapiResponse
	{
		public DapiResponse(object data, string errorMessage)
		{
			Data = data;
			ErrorMessage = errorMessage;
		}

		public object Data { get; private set; }
		public string ErrorMessage { get; private set; }

		public bool Error
		{
			get { return ErrorMessage != null; }
		}
	}
}
