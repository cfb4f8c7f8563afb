using System.Diagnostics;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;

namespace Ark
{
// ============================================================================
/// <summary>
/// One HTTP exchange of the SDK. It is yielded inside a coroutine like WWW and is done when the
/// reply arrives, the request fails, or the timeout (real seconds; 0 = none) runs out. text is the
/// reply body, error is null on success. A module made by Failed never contacts anything.
/// </summary>
public class ArkConnModule : CustomYieldInstruction
{
	private string url;
	private UnityWebRequest request;
	private UnityWebRequestAsyncOperation operation;
	private float timeout;
	private Stopwatch watch;

	public string text { get; private set; }
	public string error { get; private set; }
	internal bool isTimeOut { get; private set; }

	/// <summary>
	/// GET of the url.
	/// </summary>
	public ArkConnModule(string url) : this(url, null, 0f)
	{
	}

	/// <summary>
	/// POST of postBody as JSON when it is not null, GET otherwise.
	/// </summary>
	internal ArkConnModule(string url, string postBody, float timeout)
	{
		this.url = url;
		this.timeout = timeout;
		if (postBody == null)
		{
			request = UnityWebRequest.Get(url);
		}
		else
		{
			request = new UnityWebRequest(url, "POST");
			request.uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(postBody));
			request.downloadHandler = new DownloadHandlerBuffer();
			request.SetRequestHeader("Content-Type", "application/json");
		}
		operation = request.SendWebRequest();
		watch = Stopwatch.StartNew();
	}

	private ArkConnModule()
	{
	}

	internal static ArkConnModule Failed(string url, string error)
	{
		ArkConnModule module = new ArkConnModule();
		module.url = url;
		module.error = error;
		return module;
	}

	public string getURL()
	{
		return url;
	}

	public override bool keepWaiting
	{
		get
		{
			if (request == null)
				return false;

			if (operation.isDone)
			{
				if (request.isNetworkError || request.isHttpError)
					error = string.IsNullOrEmpty(request.error) ? "request failed" : request.error;
				else
					text = request.downloadHandler.text;
			}
			else if (timeout > 0f && watch.Elapsed.TotalSeconds > timeout)
			{
				isTimeOut = true;
				error = "timeout after " + timeout + " s";
			}
			else
			{
				return true;
			}

			request.Dispose();
			request = null;
			return false;
		}
	}
}
// ============================================================================
} // end of namespace Ark
