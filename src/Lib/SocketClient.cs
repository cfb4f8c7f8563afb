/*
 * Maintains one client connection to a server, over either a raw TCP socket on a background thread
 * or a WebSocket driven by a Unity coroutine, and delivers each complete incoming text message to
 * a receive callback. The constructor stores the settings and immediately calls ConnectToServer,
 * which starts WebSocketProcess or ReceiveMessage; each of these runs the connect attempt, raises
 * the open callback, then loops while isConnected and splits the stream into messages. Two
 * framings are used, chosen by m_pVersion: ver2 prefixes each message with a fixed-width decimal
 * character count, and the other mode ends each message with a zero character. SendMessage applies
 * the same framing on the way out. Closing goes through closeSocket, which queues the actual
 * socket close plus a delayed close notification. The close callback is taken and set to null
 * before it runs, so it fires at most once per instance.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

using Ark;

namespace Lib
{
    public class SocketClient
    {
        /// <summary>
        /// Size of the receive buffer; the constructor also uses its digit count to set the ver2
        /// length-header width.
        /// </summary>
        protected Int32 m_ibufferSize = 1024;
        protected Int32 m_iConnectTimeoutMS = 3000;

        /// <summary>
        /// Selects the framing for both sending and receiving; ver2 means a fixed-width length
        /// header, other values mean zero-terminated messages.
        /// </summary>
        public SocketProtocalVersion m_pVersion = SocketProtocalVersion.ver1;

        /// <summary>
        /// Static, so every TCP client shares one close queue and one timeout queue; the
        /// constructor creates each worker once, the first time it finds the field null.
        /// </summary>
        static protected BasicBackgroundWorker _close_socket_thread= null;//关闭异步socket
        static protected BasicBackgroundWorker _close_socket_timeout_thread = null;

        /// <summary>
        /// Stores the settings, builds the WebSocket object when asked, then starts connecting at
        /// once. Errors are passed to OnError and rethrown, so a failed constructor yields no
        /// instance.
        /// </summary>
        public SocketClient(string ip, Int32 port, EventCallBack onOpen, ReceiveCallBack onMsg, EventCallBack onClose, Int32 bufferSize = 1024, bool isWebSocket = false, bool isWebSocketSecure = false, Int32 iConnectTimeoutMS = 3000, SocketProtocalVersion iProtocalVersion = SocketProtocalVersion.ver1, bool isSocketNoDelay = false, ExceptionCallBack OnError = null)
        {
            clientOnErrorCallBack = OnError;
            try
            {
                if (!m_bIsWebSocket)
                {
                    if(_close_socket_thread == null)
                    {
                        _close_socket_thread = new BasicBackgroundWorker(OnError);
                    }
                    if(_close_socket_timeout_thread == null)
                    {
                        _close_socket_timeout_thread = new BasicBackgroundWorker(OnError);
                    }
                }
                m_pVersion = iProtocalVersion;
                this.ip = ip;
                this.port = port;
                m_ibufferSize = bufferSize;
                // One byte array per instance, reused by every Receive call on the TCP path.
                buffer = new byte[bufferSize];
                m_sPackageLenFormat = string.Empty;
                // Builds a zero-padding format as wide as the buffer size has digits: 1024 gives
                // "0000", so ver2 headers are 4 characters and a 37-character message is sent as
                // "0037" followed by the text.
                for(int i= 0; i< bufferSize.ToString().Length; i++)
                {
                    m_sPackageLenFormat += '0';
                }
                this.clientOnOpenCallBack = onOpen;
                this.clientReceiveCallBack = onMsg;
                this.clientOnCloseCallBack = onClose;
                this.m_bIsWebSocket = isWebSocket;
                this.m_iConnectTimeoutMS = iConnectTimeoutMS;
                this.m_bIsSocketNoDelay = isSocketNoDelay;
                if(this.m_bIsWebSocket)
                {
                    string _sProtocal = "ws";
                    if(isWebSocketSecure)
                    {
                        _sProtocal += 's';
                    }
                    this.mClientWebSocket = new WebSocket(new Uri(string.Format("{0}://{1}:{2}/ws", _sProtocal, ip, port)), this.m_iConnectTimeoutMS);
                }

                ConnectToServer();
            }
            catch (Exception exception)
            {
                if(clientOnErrorCallBack != null)
                {
                    clientOnErrorCallBack("ArkSDK.lib.SocketClient", exception);
                }
                // The error callback sees the exception first; rethrowing it makes the constructor
                // itself fail.
                throw exception;
            }
        }

        #region 属性
        public string IP
        {
            get { return ip; }
            set { ip = value; }
        }

        public Int32 Port
        {
            get { return port; }
            set { port = value; }
        }

        /// <summary>
        /// Set only by ReceiveMessage when the TCP connect wait runs past m_iConnectTimeoutMS.
        /// </summary>
        public bool isConnectTimeout { get { return this.m_bConnectTimeout; } }

        #endregion

        #region 连接到服务器
        protected byte[] buffer;
        //负责通讯的Socket



        protected EventCallBack clientOnOpenCallBack;
        protected ReceiveCallBack clientReceiveCallBack;
        protected EventCallBack clientOnCloseCallBack;
        protected ExceptionCallBack clientOnErrorCallBack;
        protected String ip;
        protected Int32 port;
        protected IPEndPoint ipEndPoint;
        protected Socket mClientSocket;
        protected WebSocket mClientWebSocket;
        protected bool m_bIsWebSocket;
        protected bool m_bConnectTimeout;//标记已经超市
        protected bool m_bIsSocketNoDelay;

        /// <summary>
        /// Static cache of the last resolved endpoint for each host string, shared by all
        /// instances; ReceiveMessage falls back to it when DNS lookups fail.
        /// </summary>
        protected static Dictionary<string, IPEndPoint> ipEndPoint_last = new Dictionary<string, IPEndPoint>();
        /// <summary>
        /// Zero-padding string used with Int32.ToString to write ver2 headers; its Length is the
        /// header width that both receive loops parse.
        /// </summary>
        protected string m_sPackageLenFormat;

        /// <summary>
        /// 获得连接到服务器
        /// </summary>
        public void ConnectToServer()
        {
            // Does nothing while already connected, so repeated calls do not start a second
            // receive loop.
            if (!isConnected)
            {
                try
                {
                    if (m_bIsWebSocket)
                    {
                        // The WebSocket path runs as a coroutine, so connecting, receiving and
                        // callbacks all happen on Unity's main thread.
                        ArkUtility.StartAsync(WebSocketProcess());
                    }
                    else
                    {
                        //我们需要在某个线程中进行消息的监听，不然主线程将会一直卡在监听哪里，UI界面无法显示
                        Thread threadReceive = new Thread(ReceiveMessage);
                        // The TCP path blocks in DNS, Connect and Receive, so it runs on its own
                        // thread, and its callbacks run on that thread too.
                        threadReceive.Start();
                    }
                }
                catch (Exception exception)
                {
                    if (clientOnErrorCallBack != null)
                    {
                        clientOnErrorCallBack("ArkSDK.lib.SocketClient.ConnectToServer", exception);
                    }
                    throw exception;
                }
            }
        }

        private System.Collections.IEnumerator WebSocketProcess()
        {
            // Waits for the WebSocket connect coroutine to finish. The open callback below runs
            // whether or not it succeeded, so handlers should check isConnected.
            yield return Ark.ArkSingletonBehavior<Ark.ArkUtility>.Inst.StartCoroutine(mClientWebSocket.Connect());
            ArkDebug.Log("WebSocket WebSocketProcess.Connect:" + isConnected.ToString());

            //连接成功
            if (clientOnOpenCallBack != null)
            {
                clientOnOpenCallBack();
            }


            // Holds received text that has not yet formed a complete ver2 message, carried across
            // loop turns.
            string _sBuffer = string.Empty;//缓存
            Int32 _iPackage_len_size = this.m_sPackageLenFormat.Length;
            while (isConnected)
            {
                string msg = null;
                try
                {
                    // A null result means no message is waiting; an exception here is reported and
                    // the loop then checks the socket's error field.
                    msg = mClientWebSocket.RecvString();
                }
                catch(Exception exception)
                {
                    if(clientOnErrorCallBack != null)
                    {
                        clientOnErrorCallBack("ArkSDK.lib.SocketClient.WebSocketProcess.RecvString", exception);
                    }
                }

                // A WebSocket error ends the loop, which leads to the close callback and
                // closeSocket below.
                if (mClientWebSocket.error != null)
                {
                    if (clientOnErrorCallBack != null)
                    {
                        clientOnErrorCallBack("ArkSDK.lib.SocketClient.WebSocketProcess.WebSocket.error", new Exception(mClientWebSocket.error));
                    }
                    break;
                }
                if (msg == null)
                {
                    // Yields for one frame when nothing has arrived, so polling does not block the
                    // main thread.
                    yield return null;
                }
                else if (m_pVersion == SocketProtocalVersion.ver2)//长度头模式自解析
                {

                    //拼接新接受的
                    _sBuffer += msg;
                    bool need_more = true;//标记是否需要从包头继续解析         
                    bool error = false;//解析数据包时出错
                    // Extracts as many complete messages as the buffer holds. With a 4-character
                    // header, "0005hello0003ab" yields "hello" and leaves "0003ab", which waits
                    // because 4 + 3 is more than 6.
                    while (need_more && _sBuffer.Length > _iPackage_len_size)
                    {
                        string sPackage_len = _sBuffer.Substring(0, _iPackage_len_size);
                        Int32 package_len;
                        if (!Int32.TryParse(sPackage_len, out package_len))
                        {
                            if (clientOnErrorCallBack != null)
                            {
                                clientOnErrorCallBack("ArkSDK.lib.SocketClient.WebSocketProcess.sPackage_len", new Exception("package format error:" + _sBuffer));
                            }
                            error = true;
                            break;
                        }

                        // The body is not fully here yet; keep the partial text and wait for the
                        // next receive.
                        if (package_len + _iPackage_len_size > _sBuffer.Length)
                        {
                            //包体长度不够包分段传送了
                            need_more = false;//停止循环等分段来
                            break;
                        }
                        //取出相应长度包体
                        msg = _sBuffer.Substring(_iPackage_len_size, package_len);

                        //重组当前数据
                        _sBuffer = _sBuffer.Substring((_iPackage_len_size + package_len));

                        ArkDebug.Log("WebSocket WebSocketProcess.msg:" + msg);
                        try
                        {
                            if (clientReceiveCallBack != null)
                            {
                                clientReceiveCallBack(msg);
                            }
                        }
                        catch (Exception exception)
                        { 
                            if(clientOnErrorCallBack != null)
                            {
                                clientOnErrorCallBack("ArkSDK.lib.SocketClient.WebSocketProcess.clientReceiveCallBack.ver2", exception);
                            }
                        }

                    }//while (_sBuffer.Length > _iPackage_len_size)
                    // A header that does not parse as a number ends the connection, because the
                    // stream position can no longer be trusted.
                    if (error)
                    {
                        break;
                    }
                }
                else//明文模式
                {
                    ArkDebug.Log("WebSocket WebSocketProcess.msg:" + msg);
                    try
                    {
                        if (clientReceiveCallBack != null)
                        {
                            clientReceiveCallBack(msg);
                        }
                    }
                    catch(Exception exception)
                    {
                        if (clientOnErrorCallBack != null)
                        {
                            clientOnErrorCallBack("ArkSDK.lib.SocketClient.WebSocketProcess.clientReceiveCallBack.ver1", exception);
                        }
                    }
                }

                
            }
            ArkDebug.Log("WebSocket WebSocketProcess end:" + isConnected.ToString());
            

            // Takes the callback and clears the field first, so the close callback fires at most
            // once even if __closeTimeout runs later.
            EventCallBack _clientOnCloseCallBack = clientOnCloseCallBack;
            clientOnCloseCallBack = null;
            if (_clientOnCloseCallBack != null)
            {
                _clientOnCloseCallBack();
            }
            // Queues the socket close and the delayed close notification; by now the close
            // callback is null, so that notification has nothing to call.
            closeSocket();
        }

        /// <summary>
        /// 不断的接受服务器发来的数据
        /// </summary>
        protected void ReceiveMessage()
        {
            // Resolves the host at most three times, each wait limited to a third of the connect
            // timeout. With 3000 ms, each lookup gets 1000 ms before a TimeoutException is
            // reported and the next try starts.
            Int32 connector_retry_count = 3;
            bool _bConnectorGot = false;
            while (connector_retry_count-- > 0 && !_bConnectorGot)
            {
                try
                {
                    IPAddress[] addrs = null;
                    IAsyncResult GetHostAddresses_s = Dns.BeginGetHostAddresses(ip, null, null);
                    bool success = GetHostAddresses_s.AsyncWaitHandle.WaitOne(m_iConnectTimeoutMS / 3, true);
                    if (!success)
                    {
                        throw new TimeoutException("GetHostAddresses timeout(" + (m_iConnectTimeoutMS / 3).ToString() + ") retry:" + connector_retry_count.ToString() + " domain: " + ip);
                    }
                    addrs = Dns.EndGetHostAddresses(GetHostAddresses_s);
                    // Uses the first address returned; that address's family decides below whether
                    // an IPv6 or IPv4 socket is created.
                    ipEndPoint = new IPEndPoint(addrs[0], port);
                    // Remembers this endpoint for the host, for use when a later lookup fails.
                    ipEndPoint_last[ip] = ipEndPoint;
                    _bConnectorGot = true;
                }
                catch (Exception exception)
                {
                    if (clientOnErrorCallBack != null)
                    {
                        clientOnErrorCallBack("ArkSDK.lib.SocketClient.ReceiveMessage.GetHostAddresses", exception);
                    }
                }
            }

            //dns 失败用上次解析的地址
            if (!_bConnectorGot)
            {
                // When every lookup failed, reuses the endpoint from an earlier successful
                // resolution of the same host string, if any.
                if (ipEndPoint_last.TryGetValue(ip, out ipEndPoint))
                {
                    _bConnectorGot = true;
                }
            }

            mClientSocket = null;
            //创建负责通讯的Socket
            if (_bConnectorGot)
            {
                try
                {
                    // The socket family must match the endpoint's address family, or BeginConnect
                    // fails.
                    if (ipEndPoint.AddressFamily == AddressFamily.InterNetworkV6)
                    {
                        mClientSocket = new Socket(AddressFamily.InterNetworkV6, SocketType.Stream, ProtocolType.Tcp);
                    }
                    else
                    {
                        mClientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                    }
                    if (this.m_bIsSocketNoDelay)
                    {
                        mClientSocket.NoDelay = true;
                    }
                }
                catch (Exception exception)
                {
                    if (clientOnErrorCallBack != null)
                    {
                        clientOnErrorCallBack("ArkSDK.lib.SocketClient.ReceiveMessage.newSocket", exception);
                    }
                }

            }

            // No endpoint or socket: the open callback still fires so the caller hears the attempt
            // ended, isConnected is false, and the method returns without raising the close
            // callback.
            if (mClientSocket == null)
            {
                if (clientOnOpenCallBack != null)
                {
                    clientOnOpenCallBack();
                }
                return;
            }

            try
            {
                // Starts an asynchronous connect and waits on it for up to m_iConnectTimeoutMS, so
                // a host that does not answer cannot block this thread for longer.
                IAsyncResult _conner = mClientSocket.BeginConnect(ipEndPoint, null, null);//异步连接
                bool success = _conner.AsyncWaitHandle.WaitOne(m_iConnectTimeoutMS, true);
                if (!success)
                {
                    // On timeout, records it for isConnectTimeout and queues the close. The code
                    // below still runs, and because isConnected is false it skips the receive loop
                    // and raises the close callback.
                    m_bConnectTimeout = true;
                    closeSocket();
                }
            }
            catch(Exception exception)
            {
                if(clientOnErrorCallBack != null)
                {
                    clientOnErrorCallBack("ArkSDK.lib.SocketClient.ReceiveMessage.BeginConnect", exception);
                }
            }


            {
                // Raised after the connect wait whether it succeeded or not; isConnected tells the
                // handler which.
                if (clientOnOpenCallBack != null)
                {
                    clientOnOpenCallBack();
                }
                List<byte> cache = new List<byte>();//缓存
                String strCache = String.Empty;
                // A stateful decoder keeps an incomplete UTF-8 sequence at the end of one read and
                // finishes it with the next read, so a character split across reads decodes
                // correctly.
                Decoder utf8Decoder = Encoding.UTF8.GetDecoder();
                Int32 iPackage_len_size = m_sPackageLenFormat.Length;

                //连接成功则不断 监听服务器发来的消息
                while (isConnected)
                {
                    try
                    {
                        SocketError _bError = SocketError.Success;
                        // Blocks until data arrives; the loop ends on zero bytes, meaning the peer
                        // closed, or on any socket error.
                        Int32 dataLen = mClientSocket.Receive(buffer, 0, buffer.Length, SocketFlags.None, out _bError);
                        //连接出错，退出循环
                        if (dataLen == 0 || _bError != SocketError.Success)
                        {
                            break;
                        }

                        if (m_pVersion == SocketProtocalVersion.ver2)//长度头模式自解析
                        {

                            //拼接新接受的
                            char[] decodedChars = new char[utf8Decoder.GetCharCount(buffer, 0, dataLen)];
                            // Appends only the characters completed so far, as counted by the
                            // decoder for this read.
                            strCache += new string(decodedChars, 0, utf8Decoder.GetChars(buffer, 0, dataLen, decodedChars, 0));
                            bool need_more = true;//标记是否需要从包头继续解析         
                            bool error = false;//解析数据包时出错
                            // Same extraction as the WebSocket path. The header counts characters,
                            // not bytes, which matches SendMessage writing msg.Length.
                            while (need_more && strCache.Length > iPackage_len_size)
                            {
                                string sPackage_len = strCache.Substring(0, iPackage_len_size);
                                Int32 package_len;
                                if (!Int32.TryParse(sPackage_len, out package_len))
                                {
                                    if (clientOnErrorCallBack != null)
                                    {
                                        clientOnErrorCallBack("ArkSDK.lib.SocketClient.ReceiveMessage.sPackage_len", new Exception("package format error:" + strCache));
                                    }
                                    error = true;
                                    break;
                                }

                                // The body is still incomplete; keep strCache and read more.
                                if (package_len + iPackage_len_size > strCache.Length)
                                {
                                    //包体长度不够包分段传送了
                                    need_more = false;//停止循环等分段来
                                    break;
                                }
                                //取出相应长度包体
                                string _s = strCache.Substring(iPackage_len_size, package_len);

                                //重组当前数据
                                strCache = strCache.Substring((iPackage_len_size + package_len));


                                try
                                {
                                    //回调处理
                                    if (clientReceiveCallBack != null)
                                    {
                                        clientReceiveCallBack(_s);
                                    }
                                }
                                catch(Exception exception)
                                {
                                    if(clientOnErrorCallBack != null)
                                    {
                                        clientOnErrorCallBack("ArkSDK.lib.SocketClient.ReceiveMessage.clientReceiveCallBack.ver2", exception);
                                    }
                                }
                            }//while (strCache.Length > iPackage_len_size)
                            if (error)
                            {
                                break;
                            }
                        }
                        else//明文模式,'\0'解析
                        {
                            // Zero-terminated mode buffers raw bytes and splits before decoding,
                            // so a multi-byte character is never cut by a read boundary.
                            cache.AddRange(buffer.Take(dataLen));
                            // Index of the first zero byte, or -1 when no complete message is
                            // buffered yet.
                            int splitIndex = cache.IndexOf(0);

                            //遍历缓存中的消息
                            while (splitIndex >= 0)
                            {

                                // Decodes the bytes before the zero terminator; the terminator
                                // itself is not passed to the callback.
                                string _s = Encoding.UTF8.GetString(cache.GetRange(0, splitIndex).ToArray());

                                try
                                {
                                    //回调处理
                                    if (clientReceiveCallBack != null)
                                    {
                                        clientReceiveCallBack(_s);
                                    }
                                }
                                catch(Exception exception)
                                {
                                    if (clientOnErrorCallBack != null)
                                    {
                                        clientOnErrorCallBack("ArkSDK.lib.SocketClient.ReceiveMessage.clientReceiveCallBack.ver1", exception);
                                    }
                                }
                                // Keeps only the bytes after the terminator; when the terminator
                                // was the last byte, the cache is cleared instead.
                                if (cache.Count - splitIndex - 1 > 0)//重新计算缓冲区
                                {
                                    cache = cache.GetRange(splitIndex + 1, cache.Count - splitIndex - 1);
                                }
                                else//刚刚好
                                {
                                    cache.Clear();
                                }

                                //从最新的数据中继续处理消息
                                splitIndex = cache.IndexOf(0);
                            }
                        }
                    }
                    catch (Exception exception)
                    {
                        // Exceptions inside the loop are reported, and the loop goes on while
                        // isConnected still holds.
                        if (clientOnErrorCallBack != null)
                        {
                            clientOnErrorCallBack("ArkSDK.lib.SocketClient.ReceiveMessage", exception);
                        }
                    }
                }


            }
            // Same one-time hand-off of the close callback as in WebSocketProcess, run on the
            // receive thread.
            EventCallBack _clientOnCloseCallBack = clientOnCloseCallBack;
            clientOnCloseCallBack = null;
            if (_clientOnCloseCallBack != null)
            {
                _clientOnCloseCallBack();
            }
            closeSocket();
        }


        /// <summary>
        /// 关闭Socket
        /// </summary>
        public void closeSocket()
        {
            try
            {
                // The WebSocket path, or a missing worker, closes through a coroutine; otherwise
                // the close runs on the shared worker, so TCP closes from all instances happen one
                // after another.
                if (m_bIsWebSocket || _close_socket_thread == null)
                {
                    ArkUtility.StartAsync(_closeSocketAsync());
                }
                else
                {
                    //交给工作线程排队关闭此链接
                    _close_socket_thread.EnqueueWork(new System.Action(this.__closeSocket));
                }

                // Also schedules __closeTimeout to run after m_iConnectTimeoutMS, which raises the
                // close callback if nothing has raised it yet.
                if (m_bIsWebSocket || _close_socket_timeout_thread == null)
                {
                    ArkUtility.StartAsync(_closeTimeoutAsync());//异步关闭
                }
                else
                {
                    _close_socket_timeout_thread.EnqueueWork(new System.Action(this._closeTimeoutThread));//单线程排队关闭
                }
            }
            catch (Exception exception)
            {
                if (clientOnErrorCallBack != null)
                {
                    clientOnErrorCallBack("ArkSDK.lib.SocketClient.closeSocket", exception);
                }
            }
        }

        private System.Collections.IEnumerator _closeSocketAsync()
        {
            // Runs the close at once; the coroutine wrapper only lets StartAsync schedule it.
            __closeSocket();
            yield break;
        }

        private void __closeSocket()
        {
            try
            {
                // Closes only the transport this instance was built for, chosen by m_bIsWebSocket.
                if (mClientWebSocket != null || mClientSocket != null)
                {
                    if (m_bIsWebSocket)
                    {
                        if (mClientWebSocket != null)
                        {
                            mClientWebSocket.Close();
                        }
                    }
                    else
                    {
                        try
                        {
                            // Shutdown is tried only on a connected socket, and its failure is
                            // reported without skipping Close below.
                            if (mClientSocket != null && mClientSocket.Connected)
                            {
                                mClientSocket.Shutdown(SocketShutdown.Both);
                            }
                        }
                        catch (Exception exception)
                        {
                            if (clientOnErrorCallBack != null)
                            {
                                clientOnErrorCallBack("ArkSDK.lib.SocketClient.__closeSocket.Shutdown", exception);
                            }
                        }
                        if (mClientSocket != null)
                        {
                            mClientSocket.Close();
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                if (clientOnErrorCallBack != null)
                {
                    clientOnErrorCallBack("ArkSDK.lib.SocketClient.__closeSocket", exception);
                }
            }
            finally
            {
                // Clearing both fields makes isConnected false and lets a later ConnectToServer
                // start again.
                this.mClientWebSocket = null;
                this.mClientSocket = null;
            }
        }

        private System.Collections.IEnumerator _closeTimeoutAsync()
        {
            // Converts the connect timeout to seconds for WaitForSeconds: 3000 ms gives 3.0 s.
            float wait = m_iConnectTimeoutMS / 1000.0f;
            yield return new WaitForSeconds(wait);
            __closeTimeout();
            yield break;
        }
        private void _closeTimeoutThread()
        {
            // Blocks the shared timeout worker for the full timeout, so queued timeout tasks run
            // one after another.
            System.Threading.Thread.Sleep(m_iConnectTimeoutMS);
            __closeTimeout();
        }

        private void __closeTimeout()
        {
            // Raises the close callback only if no receive loop has already taken it.
            EventCallBack _clientOnCloseCallBack = clientOnCloseCallBack;
            clientOnCloseCallBack = null;
            if (_clientOnCloseCallBack != null)
            {
                _clientOnCloseCallBack();
            }
        }
        #endregion



        #region 发送消息
        /// <summary>
        /// 向服务器发送消息
        /// </summary>
        /// <param name="msg"></param>
        public void SendMessage(String msg)
        {
            // Empty messages and sends while disconnected are dropped silently.
            if (msg == String.Empty || !isConnected) return;
            //增加长度头
            if (m_pVersion == SocketProtocalVersion.ver2)
            {
                // With a 4-character header, "hi" is sent as "0002hi". A message longer than the
                // header width allows gets a wider header, which the receiver will misread.
                String _sPackage = msg.Length.ToString(m_sPackageLenFormat) + msg;
                this._SendMessage(_sPackage);
            }
            else
            {
                // Appends the zero character that the receiver splits on.
                String _sPackage = msg + '\0';
                this._SendMessage(_sPackage);
            }
        }

        protected void _SendMessage(String package)
        {
            // Checked again because callers may reach this method without going through
            // SendMessage.
            if (!isConnected) return;
            if (m_bIsWebSocket)
            {
                // The WebSocket send reports failure through its callback, which forwards it to
                // the error callback together with the package text.
                mClientWebSocket.SendAsync(package, delegate(bool result)
                {
                    if(!result && clientOnErrorCallBack != null)
                    {
                        clientOnErrorCallBack("ArkSDK.lib.SocketClient._SendMessage", new Exception("SendAsync error:" + package));
                    }
                    return;
                });
            }
            else
            {
                // The TCP path sends the UTF-8 bytes; errors reported in Completed go to the error
                // callback.
                byte[] msgBytes = Encoding.UTF8.GetBytes(package);
                SocketAsyncEventArgs arg = new SocketAsyncEventArgs();
                arg.SetBuffer(msgBytes, 0, msgBytes.Length);
                arg.Completed += delegate(object sender, SocketAsyncEventArgs e)
                {
                    if (e.SocketError != SocketError.Success && clientOnErrorCallBack != null)
                    {
                        clientOnErrorCallBack("ArkSDK.lib.SocketClient._SendMessage", new Exception("SendAsync error:" + e.SocketError.ToString() + " package:" + package));
                    }
                    return;
                };
                mClientSocket.SendAsync(arg);
            }


        }

        #endregion

        #region 属性
        public bool isConnected
        {
            get
            {
                // Reports the state of whichever transport this instance uses; after __closeSocket
                // clears the fields, it reports false.
                if (m_bIsWebSocket)
                {
                    return mClientWebSocket != null && mClientWebSocket.isConnected;
                }
                return mClientSocket != null && mClientSocket.Connected;
            }
        }
        #endregion
    }
}
