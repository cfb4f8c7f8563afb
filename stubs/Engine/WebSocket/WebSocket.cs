// Stand-in for the SDK's WebSocket client (global namespace) over System.Net.WebSockets.ClientWebSocket: Connect is a
// coroutine that ends when the connection opens or fails; received text messages queue up for RecvString.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.IO;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

public class WebSocket
{
	readonly Uri m_Url;
	readonly int m_ConnectTimeoutMS;
	readonly ClientWebSocket m_Socket = new ClientWebSocket();
	readonly ConcurrentQueue<string> m_Messages = new ConcurrentQueue<string>();
	readonly SemaphoreSlim m_SendLock = new SemaphoreSlim(1, 1);
	volatile string m_Error;
	volatile bool m_IsConnected;

	public WebSocket(Uri url, int connectTimeoutMS)
	{
		m_Url = url;
		m_ConnectTimeoutMS = connectTimeoutMS;
	}

	public string error { get { return m_Error; } }
	public bool isConnected { get { return m_IsConnected; } }

	public IEnumerator Connect()
	{
		CancellationTokenSource cts = m_ConnectTimeoutMS > 0 ? new CancellationTokenSource(m_ConnectTimeoutMS) : new CancellationTokenSource();
		Task connect = m_Socket.ConnectAsync(m_Url, cts.Token);
		while (!connect.IsCompleted)
			yield return null;
		if (connect.Status != TaskStatus.RanToCompletion)
		{
			m_Error = connect.IsCanceled ? "connect timeout" : (connect.Exception != null ? connect.Exception.GetBaseException().Message : "connect failed");
			yield break;
		}
		m_IsConnected = true;
		Task.Run(ReceiveLoop);
	}

	async Task ReceiveLoop()
	{
		byte[] buffer = new byte[8192];
		try
		{
			while (m_Socket.State == WebSocketState.Open)
			{
				using (MemoryStream ms = new MemoryStream())
				{
					WebSocketReceiveResult r;
					do
					{
						r = await m_Socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None).ConfigureAwait(false);
						if (r.MessageType == WebSocketMessageType.Close)
						{
							m_IsConnected = false;
							return;
						}
						ms.Write(buffer, 0, r.Count);
					} while (!r.EndOfMessage);
					m_Messages.Enqueue(Encoding.UTF8.GetString(ms.ToArray()));
				}
			}
		}
		catch (Exception e)
		{
			m_Error = e.Message;
		}
		m_IsConnected = false;
	}

	// The next received message, or null when none is waiting.
	public string RecvString()
	{
		string msg;
		return m_Messages.TryDequeue(out msg) ? msg : null;
	}

	// Sends in the background; completed (if any) runs on the frame loop's thread with the outcome.
	public void SendAsync(string str, Action<bool> completed)
	{
		byte[] bytes = Encoding.UTF8.GetBytes(str);
		Task.Run(async () =>
		{
			bool ok;
			await m_SendLock.WaitAsync().ConfigureAwait(false);
			try
			{
				await m_Socket.SendAsync(new ArraySegment<byte>(bytes), WebSocketMessageType.Text, true, CancellationToken.None).ConfigureAwait(false);
				ok = true;
			}
			catch (Exception e)
			{
				m_Error = e.Message;
				ok = false;
			}
			finally
			{
				m_SendLock.Release();
			}
			if (completed != null)
				EngineLoop.Post(() => completed(ok));
		});
	}

	public void Close()
	{
		m_IsConnected = false;
		try
		{
			if (m_Socket.State == WebSocketState.Open)
				m_Socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None).Wait(1000);
		}
		catch (Exception)
		{
		}
		m_Socket.Dispose();
	}
}
