// Stand-in for UnityEngine.Networking.UnityWebRequest and its handlers (Unity engine): real HTTP through
// System.Net.Http.HttpClient to the address given, run in the background; the result is applied on the
// frame loop's thread (EngineLoop.Post), after which isDone is true and a yielding coroutine resumes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
	public class DownloadHandler : IDisposable
	{
		protected byte[] m_Data;
		internal bool m_IsDone;

		public bool isDone { get { return m_IsDone; } }
		public byte[] data { get { return GetData(); } }
		public string text { get { return GetText(); } }

		protected virtual byte[] GetData() { return m_Data; }

		protected virtual string GetText()
		{
			byte[] bytes = GetData();
			return bytes != null ? Encoding.UTF8.GetString(bytes) : null;
		}

		// Called on the frame loop's thread with the whole body of a successful or failed response.
		internal virtual void ReceiveBody(byte[] body, bool success) { m_Data = body; }

		public virtual void Dispose() { }
	}

	public sealed class DownloadHandlerBuffer : DownloadHandler
	{
		public DownloadHandlerBuffer() { }
	}

	public sealed class DownloadHandlerFile : DownloadHandler
	{
		readonly string m_Path;

		public DownloadHandlerFile(string path) { m_Path = path; }

		protected override byte[] GetData() { throw new NotSupportedException("Raw data access is not supported"); }
		protected override string GetText() { throw new NotSupportedException("String access is not supported"); }

		// The body is written to the file only for a successful response.
		internal override void ReceiveBody(byte[] body, bool success)
		{
			if (!success || body == null)
				return;
			string dir = Path.GetDirectoryName(m_Path);
			if (!string.IsNullOrEmpty(dir))
				Directory.CreateDirectory(dir);
			File.WriteAllBytes(m_Path, body);
		}
	}

	public sealed class DownloadHandlerTexture : DownloadHandler
	{
		Texture2D m_Texture;

		public DownloadHandlerTexture() { }
		/// <summary>
		/// The readable flag is ignored here; in Unity it decides whether the downloaded texture's
		/// pixels stay readable from script.
		/// </summary>
		public DownloadHandlerTexture(bool readable) { }

		// Images are not decoded: the texture is a blank placeholder.
		public Texture2D texture
		{
			get
			{
				if (m_Texture == null && m_Data != null)
					m_Texture = new Texture2D(2, 2);
				return m_Texture;
			}
		}

		public static Texture2D GetContent(UnityWebRequest www) { return ((DownloadHandlerTexture)www.downloadHandler).texture; }
	}

	public class UploadHandler : IDisposable
	{
		protected byte[] m_Data;

		public byte[] data { get { return m_Data; } }
		public string contentType { get; set; } = "application/octet-stream";
		public virtual void Dispose() { }
	}

	public sealed class UploadHandlerRaw : UploadHandler
	{
		public UploadHandlerRaw(byte[] data) { m_Data = data; }
	}

	/// <summary>
	/// Unlike Unity's, this operation has no webRequest property, so code that yields on it must
	/// keep its own reference to the request.
	/// </summary>
	public class UnityWebRequestAsyncOperation : AsyncOperation
	{
	}

	public class UnityWebRequest : IDisposable
	{
		public enum Result
		{
			InProgress = 0,
			Success = 1,
			ConnectionError = 2,
			ProtocolError = 3,
			DataProcessingError = 4
		}

		public const string kHttpVerbGET = "GET";
		public const string kHttpVerbPOST = "POST";

		static readonly HttpClient s_Client = new HttpClient(new HttpClientHandler { UseProxy = false, AllowAutoRedirect = true }) { Timeout = Timeout.InfiniteTimeSpan };

		readonly Dictionary<string, string> m_RequestHeaders = new Dictionary<string, string>();
		UnityWebRequestAsyncOperation m_Operation;
		CancellationTokenSource m_Cancel;
		bool m_Aborted;
		bool m_Disposed;

		public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }

		public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
		{
			this.url = url;
			this.method = method;
			this.downloadHandler = downloadHandler;
			this.uploadHandler = uploadHandler;
		}

		public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null); }

		// As in Unity, the whole string is URL-encoded and sent as a form body.
		public static UnityWebRequest Post(string uri, string postData)
		{
			byte[] payload = string.IsNullOrEmpty(postData) ? null : Encoding.UTF8.GetBytes(Uri.EscapeDataString(postData));
			UploadHandlerRaw upload = new UploadHandlerRaw(payload) { contentType = "application/x-www-form-urlencoded" };
			return new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), upload);
		}

		public string url { get; set; }
		public string method { get; set; }
		public int timeout { get; set; }
		public DownloadHandler downloadHandler { get; set; }
		public UploadHandler uploadHandler { get; set; }
		public long responseCode { get; private set; }
		public string error { get; private set; }
		public Result result { get; private set; } = Result.InProgress;
		public bool isDone { get { return m_Operation != null && m_Operation.isDone; } }
		public bool isNetworkError { get { return result == Result.ConnectionError; } }
		public bool isHttpError { get { return result == Result.ProtocolError; } }

		public void SetRequestHeader(string name, string value)
		{
			if (m_Operation != null)
				throw new InvalidOperationException("UnityWebRequest has already been sent and its request headers cannot be altered");
			m_RequestHeaders[name] = value;
		}

		public UnityWebRequestAsyncOperation SendWebRequest()
		{
			if (m_Operation != null)
				throw new InvalidOperationException("UnityWebRequest has already been sent; cannot begin sending the request again");
			m_Operation = new UnityWebRequestAsyncOperation();
			m_Cancel = timeout > 0 ? new CancellationTokenSource(TimeSpan.FromSeconds(timeout)) : new CancellationTokenSource();
			HttpRequestMessage message;
			try
			{
				message = BuildMessage();
			}
			catch (Exception e)
			{
				Finish(Result.ConnectionError, 0, e is UriFormatException || e is ArgumentException || e is InvalidOperationException ? "Cannot resolve destination host" : e.Message, null);
				return m_Operation;
			}
			CancellationToken token = m_Cancel.Token;
			Task.Run(async () =>
			{
				try
				{
					using (HttpResponseMessage response = await s_Client.SendAsync(message, token).ConfigureAwait(false))
					{
						byte[] body = await response.Content.ReadAsByteArrayAsync(token).ConfigureAwait(false);
						int code = (int)response.StatusCode;
						string err = code >= 400 ? "HTTP/1.1 " + code + " " + response.ReasonPhrase : null;
						Post(() => Finish(code >= 400 ? Result.ProtocolError : Result.Success, code, err, body));
					}
				}
				catch (OperationCanceledException)
				{
					Post(() => Finish(Result.ConnectionError, 0, m_Aborted ? "Request aborted" : "Request timeout", null));
				}
				catch (HttpRequestException e)
				{
					string err = e.InnerException is System.Net.Sockets.SocketException && ((System.Net.Sockets.SocketException)e.InnerException).SocketErrorCode == System.Net.Sockets.SocketError.HostNotFound
						? "Cannot resolve destination host" : "Cannot connect to destination host";
					Post(() => Finish(Result.ConnectionError, 0, err, null));
				}
				catch (Exception e)
				{
					Post(() => Finish(Result.ConnectionError, 0, e.Message, null));
				}
			});
			return m_Operation;
		}

		static void Post(Action action) { EngineLoop.Post(action); }

		HttpRequestMessage BuildMessage()
		{
			HttpRequestMessage message = new HttpRequestMessage(new HttpMethod(method), new Uri(url, UriKind.Absolute));
			byte[] payload = uploadHandler != null ? uploadHandler.data : null;
			string contentType = null;
			foreach (var kv in m_RequestHeaders)
			{
				if (string.Equals(kv.Key, "Content-Type", StringComparison.OrdinalIgnoreCase))
					contentType = kv.Value;
				else
					message.Headers.TryAddWithoutValidation(kv.Key, kv.Value);
			}
			if (payload != null)
			{
				message.Content = new ByteArrayContent(payload);
				message.Content.Headers.TryAddWithoutValidation("Content-Type", contentType ?? uploadHandler.contentType);
			}
			return message;
		}

		void Finish(Result r, long code, string err, byte[] body)
		{
			if (m_Operation.isDone)
				return;
			result = r;
			responseCode = code;
			error = err;
			if (downloadHandler != null)
			{
				if (body != null)
					downloadHandler.ReceiveBody(body, r == Result.Success);
				downloadHandler.m_IsDone = true;
			}
			m_Operation.SetDone();
		}

		public void Dispose()
		{
			if (m_Disposed)
				return;
			m_Disposed = true;
			if (m_Cancel != null && m_Operation != null && !m_Operation.isDone)
			{
				m_Aborted = true;
				m_Cancel.Cancel();
			}
			if (downloadHandler != null)
				downloadHandler.Dispose();
			if (uploadHandler != null)
				uploadHandler.Dispose();
		}
	}
}
