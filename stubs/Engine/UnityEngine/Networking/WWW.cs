// Stand-in for UnityEngine.WWW (Unity engine): a yieldable wrapper of a real HTTP request (UnityWebRequest
// stand-in); done when the reply arrives or the request fails. error is null on success.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine.Networking;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, IDisposable
	{
		readonly UnityWebRequest m_Request;
		readonly UnityWebRequestAsyncOperation m_Operation;
		Texture2D m_Texture;

		public WWW(string url) : this(url, null, null) { }

		public WWW(string url, byte[] postData) : this(url, postData, null) { }

		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			m_Request = new UnityWebRequest(url, postData == null ? UnityWebRequest.kHttpVerbGET : UnityWebRequest.kHttpVerbPOST);
			m_Request.downloadHandler = new DownloadHandlerBuffer();
			if (postData != null)
				m_Request.uploadHandler = new UploadHandlerRaw(postData) { contentType = "application/x-www-form-urlencoded" };
			if (headers != null)
				foreach (var kv in headers)
					m_Request.SetRequestHeader(kv.Key, kv.Value);
			m_Operation = m_Request.SendWebRequest();
		}

		public bool isDone { get { return m_Operation.isDone; } }
		public float progress { get { return isDone ? 1f : 0f; } }
		public override bool keepWaiting { get { return !isDone; } }

		public string error
		{
			get
			{
				if (!isDone)
					return null;
				if (m_Request.isNetworkError)
					return m_Request.error;
				if (m_Request.responseCode >= 400)
				{
					string reason = m_Request.error ?? "";
					string prefix = "HTTP/1.1 ";
					return reason.StartsWith(prefix) ? reason.Substring(prefix.Length) : reason;
				}
				return null;
			}
		}

		public byte[] bytes
		{
			get
			{
				if (!isDone)
					return new byte[0];
				return m_Request.downloadHandler.data ?? new byte[0];
			}
		}

		public string text
		{
			get
			{
				if (!isDone)
					return "";
				byte[] b = bytes;
				return b.Length > 0 ? Encoding.UTF8.GetString(b) : "";
			}
		}

		// Images are not decoded: a blank placeholder texture once the download is done.
		public Texture2D texture
		{
			get
			{
				if (m_Texture == null)
					m_Texture = new Texture2D(2, 2);
				return m_Texture;
			}
		}

		public void Dispose() { m_Request.Dispose(); }
	}
}
