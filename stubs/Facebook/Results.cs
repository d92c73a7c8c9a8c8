// Stand-in for the Facebook SDK for Unity (Facebook.Unity result interfaces): what each call hands its callback.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Facebook.Unity
{
	public interface IResult
	{
		string Error { get; }
		bool Cancelled { get; }
		string RawResult { get; }
	}

	public interface ILoginResult : IResult { }
	public interface IGraphResult : IResult { }
	public interface IShareResult : IResult { }
	public interface IAppRequestResult : IResult { }

	internal class Result : ILoginResult, IGraphResult, IShareResult, IAppRequestResult
	{
		public string Error { get; private set; }
		public bool Cancelled { get; private set; }
		public string RawResult { get; private set; }

		/// <summary>
		/// This stub only stores the text; the Facebook SDK parses it to fill Error and Cancelled.
		/// </summary>
		public Result(string rawResult)
		{
			RawResult = rawResult;
		}

		public static Result Failure(string message, int code)
		{
			JObject raw = new JObject { { "error", new JObject { { "message", message }, { "type", "OAuthException" }, { "code", code } } } };
			return new Result(raw.ToString(Formatting.None)) { Error = message };
		}
	}
}
