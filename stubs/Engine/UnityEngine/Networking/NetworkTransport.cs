// Stand-in for the old UNET low-level API in UnityEngine.Networking (NetworkTransport, ConnectionConfig, HostTopology...):
// there is no peer here, so hosts and connections get ids, sends are accepted and Receive reports Nothing.
namespace UnityEngine.Networking
{
	public enum QosType
	{
		Unreliable = 0,
		UnreliableFragmented = 1,
		UnreliableSequenced = 2,
		Reliable = 3,
		ReliableFragmented = 4,
		ReliableSequenced = 5,
		StateUpdate = 6,
		ReliableStateUpdate = 7,
		AllCostDelivery = 8
	}

	public enum NetworkError
	{
		Ok = 0,
		WrongHost = 1,
		WrongConnection = 2,
		WrongChannel = 3,
		NoResources = 4,
		BadMessage = 5,
		Timeout = 6,
		MessageToLong = 7,
		WrongOperation = 8
	}

	public enum NetworkEventType
	{
		DataEvent = 0,
		ConnectEvent = 1,
		DisconnectEvent = 2,
		Nothing = 3,
		BroadcastEvent = 4
	}

	public class ConnectionConfig
	{
		readonly System.Collections.Generic.List<QosType> m_Channels = new System.Collections.Generic.List<QosType>();

		public ushort MaxSentMessageQueueSize { get; set; } = 128;
		public int ChannelCount { get { return m_Channels.Count; } }

		public byte AddChannel(QosType value)
		{
			m_Channels.Add(value);
			return (byte)(m_Channels.Count - 1);
		}
	}

	public class HostTopology
	{
		public HostTopology(ConnectionConfig defaultConfig, int maxDefaultConnections)
		{
			DefaultConfig = defaultConfig;
			MaxDefaultConnections = maxDefaultConnections;
		}

		public ConnectionConfig DefaultConfig { get; private set; }
		public int MaxDefaultConnections { get; private set; }
	}

	public sealed class NetworkTransport
	{
		static int s_NextHost;
		static int s_NextConnection;

		public static bool IsStarted { get; private set; }

		public static void Init() { IsStarted = true; }
		public static void Shutdown() { IsStarted = false; }

		public static int AddHost(HostTopology topology, int port) { return s_NextHost++; }
		public static int AddHost(HostTopology topology, int port, string ip) { return s_NextHost++; }
		public static bool RemoveHost(int hostId) { return hostId >= 0 && hostId < s_NextHost; }

		/// <summary>
		/// Returns 1, 2, 3 and so on, with Ok, for any host, address or port; Unity can set an
		/// error such as WrongHost instead.
		/// </summary>
		public static int Connect(int hostId, string address, int port, int exeptionConnectionId, out byte error)
		{
			error = (byte)NetworkError.Ok;
			return ++s_NextConnection;
		}

		public static bool Disconnect(int hostId, int connectionId, out byte error)
		{
			error = (byte)NetworkError.Ok;
			return true;
		}

		/// <summary>
		/// Accepts any ids and size with Ok, where Unity's transport can fail with errors such as
		/// WrongConnection or MessageToLong.
		/// </summary>
		public static bool Send(int hostId, int connectionId, int channelId, byte[] buffer, int size, out byte error)
		{
			error = (byte)NetworkError.Ok;
			return true;
		}

		public static NetworkEventType Receive(out int hostId, out int connectionId, out int channelId, byte[] buffer, int bufferSize, out int receivedSize, out byte error)
		{
			hostId = -1;
			connectionId = -1;
			channelId = -1;
			receivedSize = 0;
			error = (byte)NetworkError.Ok;
			return NetworkEventType.Nothing;
		}
	}
}
