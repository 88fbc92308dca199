// Stand-in for the Unity engine (UnityEngine and UnityEngine.Networking): WWW and UnityWebRequest
// doing real HTTP through HttpClient on a thread-pool task. isDone flips when the exchange ends;
// the AsyncOperation of SendWebRequest/Send completes (and runs its callbacks) on the player loop.
// Errors read as Unity's: "Cannot connect to destination host" and the like for network
// failures, "404 Not Found" (WWW) or "HTTP/1.1 404 Not Found" (UnityWebRequest) for HTTP ones.
// Response bodies are not decompressed (the game inflates gzip itself).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
	internal sealed class HttpResult
	{
		public long status;            // 0 when no response came
		public string reason = "";
		public string version = "1.1";
		public string networkError;    // set when no response came
		public byte[] data = new byte[0];
		public readonly List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>();
	}

	internal static class HttpTransport
	{
		static readonly HttpClient client = new HttpClient(new SocketsHttpHandler
		{
			AutomaticDecompression = DecompressionMethods.None,
			UseCookies = false,
			AllowAutoRedirect = true,
		}) { Timeout = Timeout.InfiniteTimeSpan };

		internal static void Start(string method, string url, byte[] body, IEnumerable<KeyValuePair<string, string>> headers,
			int timeoutSeconds, CancellationToken cancel, Action<HttpResult> done)
		{
			var sent = headers?.ToList() ?? new List<KeyValuePair<string, string>>();
			Task.Run(async () =>
			{
				var result = new HttpResult();
				using (var cts = CancellationTokenSource.CreateLinkedTokenSource(cancel))
				{
					if (timeoutSeconds > 0) cts.CancelAfter(TimeSpan.FromSeconds(timeoutSeconds));
					try
					{
						using (var req = new HttpRequestMessage(new HttpMethod(method), url))
						{
							if (body != null) req.Content = new ByteArrayContent(body);
							foreach (var h in sent)
							{
								if (req.Headers.TryAddWithoutValidation(h.Key, h.Value)) continue;
								if (req.Content == null) req.Content = new ByteArrayContent(new byte[0]);
								req.Content.Headers.Remove(h.Key);
								req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
							}
							if (req.Content != null && req.Content.Headers.ContentType == null && body != null)
								req.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
							using (var resp = await client.SendAsync(req, HttpCompletionOption.ResponseContentRead, cts.Token).ConfigureAwait(false))
							{
								result.status = (int)resp.StatusCode;
								result.reason = resp.ReasonPhrase ?? "";
								result.version = resp.Version.ToString(2);
								foreach (var h in resp.Headers) result.headers.Add(new KeyValuePair<string, string>(h.Key, string.Join(", ", h.Value)));
								foreach (var h in resp.Content.Headers) result.headers.Add(new KeyValuePair<string, string>(h.Key, string.Join(", ", h.Value)));
								result.data = await resp.Content.ReadAsByteArrayAsync(cts.Token).ConfigureAwait(false);
							}
						}
					}
					catch (OperationCanceledException) { result.status = 0; result.networkError = cancel.IsCancellationRequested ? "Request aborted" : "Request timeout"; }
					catch (Exception e) { result.status = 0; result.networkError = Describe(e); }
				}
				done(result);
			});
		}

		static string Describe(Exception e)
		{
			for (var x = e; x != null; x = x.InnerException)
			{
				if (x is SocketException se)
				{
					switch (se.SocketErrorCode)
					{
						case SocketError.HostNotFound: case SocketError.NoData: case SocketError.TryAgain: return "Cannot resolve destination host";
						case SocketError.ConnectionRefused: case SocketError.HostUnreachable: case SocketError.NetworkUnreachable: return "Cannot connect to destination host";
						case SocketError.ConnectionReset: case SocketError.ConnectionAborted: return "Connection reset";
						case SocketError.TimedOut: return "Request timeout";
					}
				}
				if (x is UriFormatException || x is InvalidOperationException && x.Message.Contains("URI")) return "Malformed URL";
				if (x is NotSupportedException) return "Unsupported protocol";
			}
			return "Unknown Error";
		}

		// Unity's URL escaping: UTF-8 bytes, space as '+', reserved and non-ASCII bytes as %xx (lower-case hex).
		const string Forbidden = " @&;:<>=?\"'/\\!#%+$,{}|^[]`";
		internal static string Escape(string s, Encoding e)
		{
			if (s == null) return null;
			var sb = new StringBuilder();
			foreach (byte b in e.GetBytes(s))
			{
				if (b == (byte)' ') sb.Append('+');
				else if (b < 32 || b > 126 || Forbidden.IndexOf((char)b) >= 0) sb.Append('%').Append(b.ToString("x2"));
				else sb.Append((char)b);
			}
			return sb.ToString();
		}
		internal static string Unescape(string s, Encoding e)
		{
			if (s == null) return null;
			var bytes = new List<byte>();
			for (int i = 0; i < s.Length; i++)
			{
				char c = s[i];
				if (c == '+') bytes.Add((byte)' ');
				else if (c == '%' && i + 2 < s.Length && Uri.IsHexDigit(s[i + 1]) && Uri.IsHexDigit(s[i + 2]))
				{
					bytes.Add(Convert.ToByte(s.Substring(i + 1, 2), 16));
					i += 2;
				}
				else bytes.AddRange(e.GetBytes(c.ToString()));
			}
			return e.GetString(bytes.ToArray());
		}
	}

	public class DownloadHandler : IDisposable
	{
		internal volatile byte[] received;
		public bool isDone => received != null;
		public byte[] data => received;
		/// <summary>
		/// The body is always decoded as UTF-8, where Unity's text takes the encoding from the
		/// charset in the response's Content-Type and falls back to UTF-8.
		/// </summary>
		public string text => received == null ? null : Encoding.UTF8.GetString(received);
		public virtual void Dispose() { }
	}

	public sealed class DownloadHandlerBuffer : DownloadHandler
	{
		public static string GetContent(UnityWebRequest www) => www.downloadHandler?.text;
	}

	public class UploadHandler : IDisposable
	{
		internal byte[] payload;
		public byte[] data => payload;
		/// <summary>
		/// contentType is only stored. The request's Content-Type comes from a header set on the
		/// request, or, for any body without one, application/x-www-form-urlencoded. Unity sends
		/// contentType as the default Content-Type when no such header is set.
		/// </summary>
		public string contentType { get; set; }
		public virtual void Dispose() { }
	}

	public sealed class UploadHandlerRaw : UploadHandler
	{
		public UploadHandlerRaw(byte[] data) { payload = data; }
	}

	public class UnityWebRequestAsyncOperation : AsyncOperation
	{
		public UnityWebRequest webRequest { get; internal set; }
		internal UnityWebRequestAsyncOperation() { }
	}

	public class UnityWebRequest : IDisposable
	{
		public const string kHttpVerbGET = "GET", kHttpVerbHEAD = "HEAD", kHttpVerbPOST = "POST", kHttpVerbPUT = "PUT", kHttpVerbDELETE = "DELETE";

		readonly List<KeyValuePair<string, string>> requestHeaders = new List<KeyValuePair<string, string>>();
		readonly CancellationTokenSource cancel = new CancellationTokenSource();
		volatile HttpResult result;
		UnityWebRequestAsyncOperation operation;
		bool disposed;

		public UnityWebRequest() { }
		public UnityWebRequest(string url) { this.url = url; }
		public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
		public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
		{
			this.url = url; this.method = method; this.downloadHandler = downloadHandler; this.uploadHandler = uploadHandler;
		}

		public string url { get; set; }
		public string method { get; set; } = kHttpVerbGET;
		public DownloadHandler downloadHandler { get; set; }
		public UploadHandler uploadHandler { get; set; }
		public int timeout { get; set; }
		public bool disposeDownloadHandlerOnDispose { get; set; } = true;
		public bool disposeUploadHandlerOnDispose { get; set; } = true;
		/// <summary>
		/// Stored only: the body always goes out with a known length, where Unity sends it with
		/// chunked transfer encoding when this is true.
		/// </summary>
		public bool chunkedTransfer { get; set; }
		public bool isModifiable => operation == null;

		public bool isDone => result != null;
		public bool isNetworkError => result != null && result.networkError != null;
		public bool isHttpError => result != null && result.networkError == null && result.status >= 400;
		public long responseCode => result?.status ?? -1;
		public string error
		{
			get
			{
				var r = result;
				if (r == null) return null;
				if (r.networkError != null) return r.networkError;
				return r.status >= 400 ? string.Format("HTTP/{0} {1} {2}", r.version, r.status, r.reason) : null;
			}
		}
		/// <summary>
		/// Progress here jumps straight from 0 to 1 when the whole exchange ends, while Unity
		/// reports values in between as bytes arrive.
		/// </summary>
		public float downloadProgress => result != null ? 1f : operation == null ? -1f : 0f;
		public float uploadProgress => operation == null ? -1f : result != null || uploadHandler?.payload == null ? 1f : 0f;
		public ulong downloadedBytes => (ulong)(result?.data.Length ?? 0);
		public ulong uploadedBytes => result != null ? (ulong)(uploadHandler?.payload?.Length ?? 0) : 0;

		public void SetRequestHeader(string name, string value)
		{
			if (operation != null) throw new InvalidOperationException("UnityWebRequest has already been sent and its request headers cannot be altered");
			requestHeaders.RemoveAll(h => string.Equals(h.Key, name, StringComparison.OrdinalIgnoreCase));
			requestHeaders.Add(new KeyValuePair<string, string>(name, value));
		}
		public string GetRequestHeader(string name) =>
			requestHeaders.Where(h => string.Equals(h.Key, name, StringComparison.OrdinalIgnoreCase)).Select(h => h.Value).FirstOrDefault();
		public string GetResponseHeader(string name) =>
			result?.headers.Where(h => string.Equals(h.Key, name, StringComparison.OrdinalIgnoreCase)).Select(h => h.Value).FirstOrDefault();
		public Dictionary<string, string> GetResponseHeaders()
		{
			var r = result;
			if (r == null || r.networkError != null) return null;
			var d = new Dictionary<string, string>();
			foreach (var h in r.headers) d[h.Key] = h.Value;
			return d;
		}

		public UnityWebRequestAsyncOperation SendWebRequest()
		{
			if (disposed) throw new ObjectDisposedException(nameof(UnityWebRequest));
			if (operation != null) throw new InvalidOperationException("UnityWebRequest has already been sent; cannot begin sending the request again");
			operation = new UnityWebRequestAsyncOperation { webRequest = this };
			var op = operation;
			var handler = downloadHandler;
			HttpTransport.Start(method ?? kHttpVerbGET, url, uploadHandler?.payload, requestHeaders, timeout, cancel.Token, r =>
			{
				if (handler != null && r.networkError == null) handler.received = r.data;
				result = r;
				EngineHost.RunOnMainThread(op.Complete);
			});
			return operation;
		}
		[Obsolete("Use SendWebRequest.")]
		public AsyncOperation Send() => SendWebRequest();

		public void Abort() { if (operation != null && result == null) cancel.Cancel(); }
		public void Dispose()
		{
			if (disposed) return;
			disposed = true;
			Abort();
			if (disposeDownloadHandlerOnDispose) downloadHandler?.Dispose();
			if (disposeUploadHandlerOnDispose) uploadHandler?.Dispose();
		}

		public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null);
		public static UnityWebRequest Post(string uri, string postData)
		{
			var r = new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(),
				new UploadHandlerRaw(string.IsNullOrEmpty(postData) ? null : Encoding.UTF8.GetBytes(EscapeURL(postData, Encoding.UTF8))));
			r.uploadHandler.contentType = "application/x-www-form-urlencoded";
			r.SetRequestHeader("Content-Type", "application/x-www-form-urlencoded");
			return r;
		}

		public static string EscapeURL(string s) => EscapeURL(s, Encoding.UTF8);
		public static string EscapeURL(string s, Encoding e) => HttpTransport.Escape(s, e);
		public static string UnEscapeURL(string s) => UnEscapeURL(s, Encoding.UTF8);
		public static string UnEscapeURL(string s, Encoding e) => HttpTransport.Unescape(s, e);
	}
}

namespace UnityEngine
{
	using UnityEngine.Networking;

	// Legacy WWW: a GET, or a POST when post data is given; a yield instruction that waits for the end.
	public class WWW : CustomYieldInstruction, IDisposable
	{
		readonly CancellationTokenSource cancel = new CancellationTokenSource();
		volatile HttpResult result;
		bool disposed;

		public WWW(string url) : this(url, null, null) { }
		public WWW(string url, byte[] postData) : this(url, postData, null) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			string method = postData != null ? "POST" : "GET";
			HttpTransport.Start(method, url, postData, headers, 0, cancel.Token, r => result = r);
		}

		public string url { get; }
		public override bool keepWaiting => result == null;
		public bool isDone => result != null;
		public float progress => result != null ? 1f : 0f;
		public float uploadProgress => result != null ? 1f : 0f;
		public int bytesDownloaded => result?.data.Length ?? 0;

		public string error
		{
			get
			{
				var r = result;
				if (r == null) return null;
				if (r.networkError != null) return r.networkError;
				return r.status >= 400 ? r.status + " " + r.reason : null;
			}
		}
		public byte[] bytes => result?.data ?? new byte[0];
		/// <summary>
		/// As with DownloadHandler.text here, this is always UTF-8, where Unity honours the charset
		/// of the response.
		/// </summary>
		public string text => result == null ? "" : Encoding.UTF8.GetString(result.data);
		public Dictionary<string, string> responseHeaders
		{
			get
			{
				var d = new Dictionary<string, string>();
				var r = result;
				if (r == null || r.networkError != null) return d;
				d["STATUS"] = string.Format("HTTP/{0} {1} {2}", r.version, r.status, r.reason);
				foreach (var h in r.headers) d[h.Key.ToUpperInvariant()] = h.Value;
				return d;
			}
		}
		/// <summary>
		/// Each read builds a new 2x2 Texture2D and hands the body to LoadImage. Unity gives a
		/// small question-mark image when the data is not an image. textureNonReadable returns the
		/// same as texture, where Unity's is marked non-readable.
		/// </summary>
		public Texture2D texture
		{
			get
			{
				var t = new Texture2D(2, 2);
				if (result != null && result.data.Length > 0) t.LoadImage(result.data);
				return t;
			}
		}
		public Texture2D textureNonReadable => texture;

		public void Dispose()
		{
			if (disposed) return;
			disposed = true;
			if (result == null) cancel.Cancel();
		}

		public static string EscapeURL(string s) => HttpTransport.Escape(s, Encoding.UTF8);
		public static string EscapeURL(string s, Encoding e) => HttpTransport.Escape(s, e);
		public static string UnEscapeURL(string s) => HttpTransport.Unescape(s, Encoding.UTF8);
		public static string UnEscapeURL(string s, Encoding e) => HttpTransport.Unescape(s, e);
	}
}
