// Stand-in for UnityEngine.WWW and WWWForm: real HTTP through HttpClient; a coroutine yielding a WWW
// resumes when the request has completed (the frame loop collects it on the main thread).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, IDisposable
	{
		static readonly HttpClient client = new HttpClient();

		class Response
		{
			internal byte[] body;
			internal string error;
			internal Dictionary<string, string> headers;
		}

		readonly Task<Response> task;
		readonly CancellationTokenSource cancel = new CancellationTokenSource();
		Response response;
		Texture2D _texture;

		public WWW(string url) : this(url, null)
		{
		}

		// With a form: a POST of its fields (application/x-www-form-urlencoded).
		public WWW(string url, WWWForm form)
		{
			List<KeyValuePair<string, string>> fields = form == null ? null : new List<KeyValuePair<string, string>>(form.fields);
			CancellationToken token = cancel.Token;
			task = Task.Run(() => Send(url, fields, token));
			EngineLoop.requests.Add(this);
		}

		static async Task<Response> Send(string url, List<KeyValuePair<string, string>> fields, CancellationToken token)
		{
			Response r = new Response { headers = new Dictionary<string, string>() };
			try
			{
				HttpRequestMessage request = new HttpRequestMessage(fields == null ? HttpMethod.Get : HttpMethod.Post, url);
				if (fields != null) request.Content = new FormUrlEncodedContent(fields);
				using (HttpResponseMessage reply = await client.SendAsync(request, token))
				{
					r.body = await reply.Content.ReadAsByteArrayAsync(token);
					foreach (var h in reply.Headers.Concat(reply.Content.Headers))
						r.headers[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
					int code = (int)reply.StatusCode;
					r.headers["STATUS"] = "HTTP/" + reply.Version + " " + code + " " + reply.ReasonPhrase;
					if (code < 200 || code > 299) r.error = code + " " + reply.ReasonPhrase;
				}
			}
			catch (OperationCanceledException)
			{
				r.body = new byte[0];
				r.error = "Request aborted";
			}
			catch (HttpRequestException)
			{
				r.body = new byte[0];
				r.error = "Cannot connect to destination host";
			}
			catch (Exception e) when (e is UriFormatException || e is InvalidOperationException)
			{
				r.body = new byte[0];
				r.error = "Malformed URL: " + e.Message;
			}
			return r;
		}

		// Takes the finished reply onto the main thread; false while the request is in flight.
		internal bool Collect()
		{
			if (response != null) return true;
			if (!task.IsCompleted) return false;
			response = task.Result;
			return true;
		}

		// Blocks until the reply is in (at most the given real time): game time does not pass while the network answers.
		internal void WaitForReply(TimeSpan limit)
		{
			try { task.Wait(limit); } catch (AggregateException) { }
		}

		public bool isDone
		{
			get { return Collect(); }
		}

		public override bool keepWaiting
		{
			get { return !Collect(); }
		}

		public string error
		{
			get { return Collect() ? response.error : null; }
		}

		public byte[] bytes
		{
			get { return Collect() ? response.body : null; }
		}

		public string text
		{
			get { return Collect() ? Encoding.UTF8.GetString(response.body) : null; }
		}

		public Dictionary<string, string> responseHeaders
		{
			get { return Collect() ? response.headers : new Dictionary<string, string>(); }
		}

		// The reply is read in one piece, so the download is either not done (0) or done (1).
		public float progress
		{
			get { return Collect() ? 1f : 0f; }
		}

		// No Unity asset bundle format can be read here, and Unity gives null for data that is not a bundle.
		public AssetBundle assetBundle
		{
			get { return null; }
		}

		// The downloaded image (null if the reply is not an image).
		public Texture2D texture
		{
			get
			{
				if (_texture == null && Collect() && response.error == null)
				{
					Texture2D t = new Texture2D(2, 2);
					if (t.LoadImage(response.body)) _texture = t;
				}
				return _texture;
			}
		}

		// Aborts the request if it is still running.
		public void Dispose()
		{
			if (!Collect()) cancel.Cancel();
		}
	}

	public class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value)
		{
			fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
		}

		public void AddField(string fieldName, int i)
		{
			fields.Add(new KeyValuePair<string, string>(fieldName, i.ToString(System.Globalization.CultureInfo.InvariantCulture)));
		}
	}
}
