/*
 * Runs a one-peer file transfer over Unity's low-level NetworkTransport. InitNetwork builds a
 * config with a single reliable channel. As server it binds a host on the given address; as client
 * it opens a host on a transport-chosen port and connects. Both paths start ReceiveCoroutine,
 * which polls transport events, keeps the peer ids from the connect event for later sends, and
 * rebuilds files from a 4-byte length message followed by data messages. SendFile writes the
 * length and SendCoroutine streams 1024-byte chunks, while ResetNetwork asks the receive loop to
 * disconnect and remove the host. A two-key dictionary helper is declared alongside.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class MyNetwork : MonoSingleton<MyNetwork>
{
    public delegate void NetworkConnected();
    public event NetworkConnected OnNetworkConnected;

    public delegate void NetworkDisconnected();
    public event NetworkDisconnected OnNetworkDisconnected;

    public delegate void FileUpdated(float sec, float rate, float percentage);
    /// <summary>
    /// Reports progress after each data chunk: seconds since the length header arrived, bytes
    /// received divided by 1000 per second, and the received fraction from 0 to 1.
    /// </summary>
    public event FileUpdated OnFileUpdated;

    public delegate void FileTransfered(byte[] data);
    /// <summary>
    /// Raised with the filled buffer once as many bytes as the length header announced have been
    /// copied in.
    /// </summary>
    public event FileTransfered OnFileTransfered;

    public delegate void FileSent();
    /// <summary>
    /// Raised when SendCoroutine has handed every chunk to Send; it does not wait for any reply
    /// from the peer.
    /// </summary>
    public event FileSent OnFileSent;

    private int m_ConnectionId;
    private int m_GenericHostId;
    private int myReliableChannelId;
     
    /// <summary>
    /// Peer ids taken from the most recent connect event; every send targets recHostId and
    /// connectionId, so nothing can go out before a connection is reported.
    /// </summary>
    private int recHostId;
    private int connectionId;
    private int channelId;
     
    private bool isReceiving = false;
    private bool isSendng = false;
     
    private bool isInitialized = false;
     
    private bool isServer = false;
     
    private bool isConnected = false;
     
    private bool resetFlag = false;
     
    /// <summary>
    /// Receive-side state for the file in progress: accum counts bytes copied so far, firstReceived
    /// is true between a length header and the final chunk, and firstReceivedTime holds the
    /// header's arrival in ticks.
    /// </summary>
    private int accum = 0;
    private bool firstReceived = false;
    private long firstReceivedTime = 0;
     
    void Start()
    {
        isInitialized = false;
    }
     
    void Update()
    {
         
    }
     
    public void InitNetwork(bool isServer, string ip, int port)
    {
        ConnectionConfig config = new ConnectionConfig();
        // Caps queued outgoing messages; when the queue is full Send reports NoResources, which
        // SendCoroutine answers by retrying the same chunk.
        config.MaxSentMessageQueueSize = 256;
        myReliableChannelId = config.AddChannel(QosType.Reliable);
         
        if (isServer)
        {
            StartServer(ip, port, config);
        }
        else
        {
            StartClient(ip, port, config);
        }
        isInitialized = true;
    }
     
    public void ResetNetwork()
    {
        // Only sets a flag; the receive loop checks it at the top of each iteration and then
        // disconnects and removes the host.
        resetFlag = true;
    }
     
    public void SendFile(byte[] data)
    {
        // A request made while a send is running or before a connect event is dropped without
        // notice.
        if (isSendng || !isConnected) return;
         
        byte error;
         
        // The 4-byte length goes out first as its own message in machine byte order; the receiver
        // reads it back with BitConverter.ToInt32 to size its buffer.
        byte[] sizeBytes = System.BitConverter.GetBytes(data.Length);
        NetworkTransport.Send(recHostId, connectionId, myReliableChannelId, sizeBytes, sizeBytes.Length, out error);
         
        StartCoroutine(SendCoroutine(data));
    }
     
    private void StartServer(string _ip, int port, ConnectionConfig c)
    {
        NetworkTransport.Init();
         
        // The topology allows a single connection on this host.
        HostTopology topology = new HostTopology(c, 1);
        m_GenericHostId = NetworkTransport.AddHost(topology, port, _ip);
        // A negative host id means the bind failed; the receive loop is then not started, though
        // InitNetwork still marks itself initialized.
        if (m_GenericHostId < 0) return;
         
        isServer = true;
         
        StartCoroutine(ReceiveCoroutine());
    }
     
    private void StartClient(string _ip, int port, ConnectionConfig c)
    {
        NetworkTransport.Init();
         
        HostTopology topology = new HostTopology(c, 1);
        // Port 0 leaves the choice of local port to the transport.
        m_GenericHostId = NetworkTransport.AddHost(topology, 0);
         
        byte error;
        m_ConnectionId = NetworkTransport.Connect(m_GenericHostId, _ip, port, 0, out error);
        if (m_ConnectionId < 0) return;
         
        isServer = false;
         
        StartCoroutine(ReceiveCoroutine());
    }
     
    private System.Collections.IEnumerator ReceiveCoroutine()
    {
         
        isConnected = false;
        firstReceived = false;
         
        // The 1024-byte buffer matches the chunk size used by SendCoroutine.
        byte[] recBuffer = new byte[1024];
        int bufferSize = 1024;
        byte[] bytes = null;
         
        isReceiving = true;
         
        while (!resetFlag)
        {
             
             
            int tmpRecHostId;
            int tmpConnectionId;
            int tmpChannelId;
            int dataSize;
            byte error;
             
            NetworkEventType recData = NetworkTransport.Receive(out tmpRecHostId, out tmpConnectionId, out tmpChannelId, recBuffer, bufferSize, out dataSize, out error);
             
            switch (recData)
            {
                case NetworkEventType.Nothing:
                    {
                        // Only an empty queue or a connect event waits 0.03 s; data and disconnect
                        // events go straight to the next Receive, so queued messages drain within
                        // one frame.
                        yield return new WaitForSeconds(0.03f);
                        break;
                    }
                case NetworkEventType.ConnectEvent:
                    {
                        isConnected = true;
                         
                        recHostId = tmpRecHostId;
                        connectionId = tmpConnectionId;
                        channelId = tmpChannelId;
                         
                        Debug.Log("Connect from host " + recHostId + " connection " + connectionId);
                         
                        if (OnNetworkConnected != null) OnNetworkConnected();
                        yield return new WaitForSeconds(0.03f);
                         
                        break;
                    }
                case NetworkEventType.DataEvent:
                    {
                         
                        // Takes the larger of the message size and the buffer size, so the copy
                        // below covers the full 1024-byte receive buffer.
                        int fileSize = Mathf.Max(dataSize, bufferSize);
                         
                        byte[] subBytes = new byte[fileSize];
                        Buffer.BlockCopy(recBuffer, 0, subBytes, 0, fileSize);
                         
                        if (firstReceived)
                        {
                            // Clamps the last copy to what is left: with a 2500-byte file and
                            // accum at 2048, accum + 1024 exceeds 2500, so only 452 bytes are
                            // copied and accum reaches exactly 2500.
                            int copySize = accum + fileSize > bytes.Length ? bytes.Length - accum : fileSize;
                            Buffer.BlockCopy(subBytes, 0, bytes, accum, copySize);
                            accum += copySize;
					        long elapsedTicks = (DateTime.Now.Ticks - firstReceivedTime);
					        // Ticks are 100 ns, so 10,000,000 per second; 500,000 bytes after 2 s
					        // gives a rate of 250 and, for a 1,000,000-byte file, a fraction of
					        // 0.5.
					        float elapsedTime = elapsedTicks / 10000000f;
					        if (OnFileUpdated != null) OnFileUpdated(
						        elapsedTime,
						        (accum/(1000f * elapsedTime)),
						        (float)accum / (float)bytes.Length
					        );
				
					        if (accum == bytes.Length)
                            {
						        if (OnFileTransfered != null) OnFileTransfered(bytes);
                                
                                // Clearing firstReceived makes the next data message be read as a
                                // new length header.
                                firstReceived = false;
                                bytes = null;
					        }
                        }
                        else
                        {
                            // The first data message of a file is its length header; one shorter
                            // than four bytes or carrying a negative size is skipped, and the next
                            // message is tried as a header.
                            int size = BitConverter.ToInt32(subBytes, 0);
                            if (dataSize < sizeof(int) || size < 0) break;
                            // A size of 0 completes only on the next data message, of which zero
                            // bytes are copied.
                            bytes = new byte[size];
                            accum = 0;
                            firstReceived = true;
				            firstReceivedTime = DateTime.Now.Ticks;
                        }
                         
                        break;
                    }
                case NetworkEventType.DisconnectEvent:
                    {
                        // The loop keeps running after a disconnect; only ResetNetwork ends it.
                        isConnected = false;
                         
                        Debug.Log("DisConnect from host " + recHostId + " connection " + connectionId);
                         
                        if (OnNetworkDisconnected != null) OnNetworkDisconnected();
                         
                        break;
                    }
            }
        }
        // Teardown after ResetNetwork: disconnect if still connected, remove the host, and clear
        // resetFlag so a later InitNetwork can start a fresh loop.
        byte disconnectError;
        if (isConnected) NetworkTransport.Disconnect(recHostId, connectionId, out disconnectError);
        NetworkTransport.RemoveHost(m_GenericHostId);
        isConnected = false;
        resetFlag = false;
        isReceiving = false;
    }
     
    private System.Collections.IEnumerator SendCoroutine(byte[] bytes)
    {
         
        isSendng = true;
         
        int bufferSize = 1024;
        int baseIndex = 0;
        long cachedTime = DateTime.Now.Ticks;
         
        while (baseIndex < bytes.Length)
        {
            // The last chunk is the remainder: a 2500-byte file goes out as 1024, 1024 and 452
            // bytes.
            int sendSize = Mathf.Min(bufferSize, bytes.Length - baseIndex);
            byte[] subBytes = new byte[sendSize];
            Buffer.BlockCopy(bytes, baseIndex, subBytes, 0, sendSize);
            byte error;
            NetworkTransport.Send(recHostId, connectionId, myReliableChannelId, subBytes, sendSize, out error);
            // On NoResources the index stays put, so the same chunk is sent again on the next
            // pass.
            if (error == (byte)NetworkError.NoResources) {
			} 
			else
			{
                baseIndex += sendSize;
            }

            long currentTime = DateTime.Now.Ticks;
            // 160000 ticks is 16 ms; the loop keeps sending within a frame and yields to the end
            // of the frame once that much time has passed.
            if (currentTime - cachedTime > 160000L)
            {
				yield return new WaitForEndOfFrame();
                cachedTime = DateTime.Now.Ticks;
            }


        }
        
        if (OnFileSent != null) OnFileSent();

        isSendng = false;
         
        yield return null;
    }

    /// <summary>
    /// Similar to Dictionary, but indexed by two keys (row and column).
    /// 
    /// Usage:
    /// 
    /// MultiKeyDictionary<string,string,string> dict 
    /// 	= new MultiKeyDictionary<string,string,string>();
    /// 
    /// dict.Add("A", "L", "Z");
    /// dict.Add("L", "A", "X");
    /// 
    /// Debug.Log(dict["A"]["L"]); 	// Z
    /// Debug.Log(dict["L"]["A"]);	// X
    /// </summary>
}

public class MultiKeyDictionary<T1, T2, T3> : Dictionary<T1, Dictionary<T2, T3>>
{
    /// <summary>
    /// Allow access to nested Dictionary's Values from this class using
    /// key1, key2 syntax, e.g. 
    /// 
    /// MultiKeyDictionary["point1"]["point2"]
    /// 
    /// Returns new Dictionary<T2,T3>() if referenced value un-initialized
    /// 
    /// That is, trying to access dict["nokey"]["nokey"] returns 
    /// 
    /// new Dictionary<T2,T3>();  </summary>    
    public new Dictionary<T2, T3> this[T1 key]
    {
        // Reading a missing key inserts an empty inner dictionary, so lookups raise Count and make
        // the one-key ContainsKey true. The indexer is hidden with new, so this only applies
        // through a MultiKeyDictionary-typed reference.
        get
        {
            // Make sure inner dictionary exists
            if (!base.ContainsKey(key))
                base.Add(key, new Dictionary<T2, T3>());

            Dictionary<T2, T3> nested;
            base.TryGetValue(key, out nested);
            return nested;
        }
    }

    /// <summary>
    /// Return true if contains both keys
    /// </summary>
    /// <param name="key1">First key</param>
    /// <param name="key2">Second key</param>
    /// <returns>true if contains both keys</returns>
    public bool ContainsKey(T1 key1, T2 key2)
    {
        Dictionary<T2, T3> dict2;
        // TryGetValue leaves dict2 null for a missing key1, so this check never inserts an entry
        // the way the indexer does.
        base.TryGetValue(key1, out dict2);
        if (dict2 == null) return false;
        return dict2.ContainsKey(key2);
    }
}
