// Small working replacement for the BestHTTP WebSocket client: hands on to System.Net.WebSockets.ClientWebSocket.
// Events are raised on the main thread during a frame, as BestHTTP does; after Close() no further event is raised.
using System;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace BestHTTP.WebSocket
{
	public class WebSocket
	{
		private readonly Uri m_Uri;
		private readonly ClientWebSocket m_Socket = new ClientWebSocket();
		private readonly object m_SendLock = new object();
		private volatile bool m_Closed;

		public Action<WebSocket> OnOpen;
		public Action<WebSocket, string> OnMessage;
		public Action<WebSocket, ushort, string> OnClosed;
		public Action<WebSocket, Exception> OnError;

		public WebSocket(Uri uri) { m_Uri = uri; }

		public bool IsOpen { get { return m_Socket.State == WebSocketState.Open; } }

		/// <summary>Connects in the background, then receives until the connection ends.</summary>
		public void Open()
		{
			Task.Run(async () =>
			{
				try
				{
					await m_Socket.ConnectAsync(m_Uri, CancellationToken.None);
					Raise(() => { if (OnOpen != null) { OnOpen(this); } });
					byte[] buffer = new byte[8192];
					StringBuilder text = new StringBuilder();
					while (true)
					{
						WebSocketReceiveResult r = await m_Socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
						if (r.MessageType == WebSocketMessageType.Close)
						{
							ushort code = (ushort)(r.CloseStatus ?? WebSocketCloseStatus.Empty);
							Raise(() => { if (OnClosed != null) { OnClosed(this, code, r.CloseStatusDescription); } });
							return;
						}
						text.Append(Encoding.UTF8.GetString(buffer, 0, r.Count));
						if (r.EndOfMessage)
						{
							string message = text.ToString();
							text.Clear();
							Raise(() => { if (OnMessage != null) { OnMessage(this, message); } });
						}
					}
				}
				catch (Exception e)
				{
					Raise(() => { if (OnError != null) { OnError(this, e); } });
				}
			});
		}

		private void Raise(Action action)
		{
			UnityEngine.Engine.Post(() => { if (!m_Closed) { action(); } });
		}

		/// <summary>May be called from any thread.</summary>
		public void Send(string message)
		{
			lock (m_SendLock)
			{
				m_Socket.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(message)), WebSocketMessageType.Text, true, CancellationToken.None).GetAwaiter().GetResult();
			}
		}

		public void Close()
		{
			m_Closed = true;
			if (IsOpen) { m_Socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, string.Empty, CancellationToken.None); }
		}
	}
}
