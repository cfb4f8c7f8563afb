// Stand-in for the UniWebView plugin (global namespace): the page is fetched over HTTP so the load callbacks
// fire as on a device (OnPageFinished with the status code, OnPageErrorReceived on a network failure), but
// nothing is rendered; show/hide state, frame and settings are stored.
using System;
using UnityEngine;
using UnityEngine.Networking;

public class UniWebView : MonoBehaviour
{
	public delegate void PageStartedDelegate(UniWebView webView, string url);
	public delegate void PageFinishedDelegate(UniWebView webView, int statusCode, string url);
	public delegate void PageErrorReceivedDelegate(UniWebView webView, int errorCode, string errorMessage);
	public delegate bool ShouldCloseDelegate(UniWebView webView);

	public event PageStartedDelegate OnPageStarted;
	public event PageFinishedDelegate OnPageFinished;
	public event PageErrorReceivedDelegate OnPageErrorReceived;
	public event ShouldCloseDelegate OnShouldClose;

	public string Url { get; private set; }
	public bool IsShowing { get; private set; }
	public Rect Frame { get; set; }
	public RectTransform ReferenceRectTransform { get; set; }
	public Color BackgroundColor { get; set; } = Color.white;
	public bool BackButtonEnabled { get; private set; } = true;
	public bool ToolbarShown { get; private set; }

	public void SetBackButtonEnabled(bool enabled) { BackButtonEnabled = enabled; }

	public void SetShowToolbar(bool show, bool animated = false, bool onlyForCurrent = false, bool adjustInset = false) { ToolbarShown = show; }

	public void Load(string url, bool skipEncoding = false, string readAccessURL = null)
	{
		Url = url;
		if (OnPageStarted != null)
			OnPageStarted(this, url);
		UnityWebRequest request = UnityWebRequest.Get(url);
		request.SendWebRequest().completed += op =>
		{
			if (this == null || Url != url)
				return;
			if (request.isNetworkError)
			{
				if (OnPageErrorReceived != null)
					OnPageErrorReceived(this, -1, request.error);
			}
			else if (OnPageFinished != null)
				OnPageFinished(this, (int)request.responseCode, url);
			request.Dispose();
		};
	}

	public void Reload()
	{
		if (Url != null)
			Load(Url);
	}

	// The edge is the game's UniWebViewTransitionEdge (declared in the game's ConfigEnum.cs, out of this assembly's reach).
	public bool Show(bool fade = false, Enum edge = null, float duration = 0.4f, Action completionHandler = null)
	{
		IsShowing = true;
		if (completionHandler != null)
			completionHandler();
		return true;
	}

	public bool Hide(bool fade = false, Enum edge = null, float duration = 0.4f, Action completionHandler = null)
	{
		IsShowing = false;
		if (completionHandler != null)
			completionHandler();
		return true;
	}

	public void CleanCache() { }

	// What the device's back button or the toolbar's close does: the web view closes when the handlers agree.
	public void Close()
	{
		bool shouldClose = true;
		if (OnShouldClose != null)
			shouldClose = OnShouldClose(this);
		if (shouldClose && this != null)
			Destroy(this);
	}
}
