/*
 * Keeps one TCP connection to the game server and frames traffic as a 4-byte length followed by
 * the payload. Init resolves the server address on a background thread. Connect then opens the
 * socket asynchronously, and on success a chain of BeginReceive calls feeds bytes into a shared
 * RingBuffer, where ProcessData cuts out whole messages and raises SocketEvent.OnReceive. Every
 * callback re-reads the live socket state through the Connected setter, the single place that
 * raises OnConnect and OnDisconnect and clears init. Connect does nothing until the background
 * resolution has set remoteEndPoint.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;

namespace Elvinex.Socket
{
    public static class SocketClient
    {
        /// <summary>
        /// Guards Init against running twice; it is cleared on disconnect, so a later Init resolves
        /// the address again.
        /// </summary>
        static bool init = false;

        static string host;
        static int port;

        static IPAddress ipAddress;
        private static IPEndPoint remoteEndPoint;

        private static System.Net.Sockets.Socket socket;
        private static bool connected;

        /// <summary>
        /// ReceiveBuffer holds one receive at a time before it is appended to RingBuffer. The
        /// ring's 4096 bytes cap a single message at 4092 payload bytes once the 4-byte length is
        /// counted.
        /// </summary>
        const int RECEIVE_BUFFER_LENGTH = 2048;
        const int RING_BUFFER_LENGTH = 4096;
        const int LENGTH_BYTE_SIZE = 4;
        static readonly byte[] ReceiveBuffer = new byte[RECEIVE_BUFFER_LENGTH];
        static readonly RingBuffer RingBuffer = new RingBuffer(RING_BUFFER_LENGTH);

        /// <summary>
        /// Assigning the current value does nothing, so OnConnect and OnDisconnect fire only on an
        /// actual change.
        /// </summary>
        public static bool Connected
        {
            get { return connected; }
            private set
            {
                if (connected == value)
                {
                    return;
                }
                connected = value;
                if (connected)
                {
                    SocketEvent.OnConnect.Invoke();
                }
                else
                {
                    init = false;
                    SocketEvent.OnDisconnect.Invoke();
                }
            }
        }

        private static bool RealIsConnected()
        {
            return socket != null && socket.Connected;
        }

        private static void CheckSocketState()
        {
            Connected = RealIsConnected();
        }

        /// <summary>
        /// Starts from built-in defaults, then takes host and port from the first configured socket
        /// server URL when it splits into exactly two parts around a colon. A URL with a scheme or
        /// extra colons splits into more parts and keeps the defaults.
        /// </summary>
        static void SetServerHostAndPort()
        {
            host = "game-socket.example";
            port = 8080;
            string url = EvroVan.Manager.ServerConfig.GetFirstServerUrl(EvroVan.Manager.ServerConfig.ServerType.Socket);
            string[] arr = url.Split(':');
            if (arr.Length != 2)
            {
                return;
            }
            host = arr[0];
            port = int.Parse(arr[1]);

        }
        public static void Init()
        {
            if (init)
            {
                Debug.LogFormat("socket already init");
                return;
            }
            init = true;

            // Resolution runs off the calling thread because a DNS lookup can block. A host that
            // is not a literal IP makes IPAddress.Parse throw, and the first address from DNS is
            // used instead.
            new Thread(() =>
            {
                try
                {
                    SetServerHostAndPort();
                    ipAddress = IPAddress.Parse(host);
                }
                catch (Exception e)
                {
                    Debug.LogWarningFormat("parse address fail, e:{0}, use dns", e.Message);
                    try
                    {
                        var dnsHost = System.Net.Dns.GetHostEntry(host);
                        ipAddress = dnsHost.AddressList[0];
                    }
                    catch (Exception dnsException)
                    {
                        // Left unresolved, as Connect expects; a later Init may resolve again.
                        Debug.LogErrorFormat("dns resolve {0} fail, e:{1}", host, dnsException.Message);
                        init = false;
                        return;
                    }
                }
                Debug.LogFormat("ip:{0}", ipAddress);
                remoteEndPoint = new IPEndPoint(ipAddress, port);
            }).Start();
        }
        public static void Connect()
        {
            if (Connected)
            {
                Debug.LogFormat("socket already connected");
                return;
            }
            // remoteEndPoint is written last by the Init thread, so a Connect issued too early just
            // logs and returns and has to be called again.
            if (remoteEndPoint == null)
            {
                Debug.LogWarningFormat("dns parse not finish or fail");
                return;
            }
            Disconnect();
            // Bytes left from the last connection are no start of this one's messages.
            RingBuffer.Skip(RingBuffer.DataLength);
            Debug.LogFormat("start connect to server {0}:{1}", host, port);
            socket = new System.Net.Sockets.Socket(remoteEndPoint.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
            socket.BeginConnect(remoteEndPoint, ConnectCallback, socket);
        }

        /// <summary>
        /// EndConnect throws when the connection fails, which lands in ProcessException; on success
        /// the receive loop is started.
        /// </summary>
        static void ConnectCallback(IAsyncResult ar)
        {
            try
            {
                socket.EndConnect(ar);
                CheckSocketState();
                if (!Connected)
                {
                    ProcessException(new Exception("socket connect error"));
                    return;
                }
                Debug.LogFormat("Socket connected to {0}:{1} success", host, port);
                Receive();
            }
            catch (Exception e)
            {
                ProcessException(e);
            }
        }

        public static void Send(string data)
        {
            Send(Encoding.UTF8.GetBytes(data));
        }

        /// <summary>
        /// Each message goes out as two sends, the length header from SerializeInteger and then the
        /// payload, matching the framing ProcessData expects on the way in.
        /// </summary>
        public static void Send(byte[] byteData)
        {
            CheckSocketState();
            if (!Connected)
            {
                Debug.LogWarningFormat("Send Fail, Socket not connected");
                return;
            }
            // send send data length
            var sendLengthBytes = SerializeInteger(byteData.Length);
            socket.BeginSend(sendLengthBytes, 0, sendLengthBytes.Length, 0, SendCallback, socket);
            socket.BeginSend(byteData, 0, byteData.Length, 0, SendCallback, socket);
        }

        /// <summary>
        /// A send that reports zero bytes triggers a state re-check, which raises OnDisconnect if
        /// the socket has dropped.
        /// </summary>
        static void SendCallback(IAsyncResult ar)
        {
            try
            {
                int bytesSent = socket.EndSend(ar);
                if (bytesSent <= 0)
                {
                    CheckSocketState();
                }
            }
            catch (Exception e)
            {
                ProcessException(e);
            }
        }

        private static void Receive()
        {
            CheckSocketState();
            if (!Connected)
            {
                Debug.LogWarningFormat("socket not init or connected, can't receive data");
                return;
            }
            try
            {
                // Asking for no more than the ring buffer's free space keeps WriteBuffer from
                // rejecting the data. For example, with 3000 bytes unread only 1096 are requested.
                var receiveLength = Math.Min(ReceiveBuffer.Length, RingBuffer.LeftLength);
                socket.BeginReceive(ReceiveBuffer, 0, receiveLength, 0, ReceiveCallback, null);
            }
            catch (Exception e)
            {
                ProcessException(e);
            }
        }

        /// <summary>
        /// Zero bytes from EndReceive means the peer closed its side, which the socket itself does
        /// not report, so the client disconnects. Receive is called either way and ends the loop
        /// itself once the socket reports disconnected.
        /// </summary>
        private static void ReceiveCallback(IAsyncResult ar)
        {
            try
            {
                var bytesReceived = socket.EndReceive(ar);
                if (bytesReceived <= 0)
                {
                    Disconnect();
                }
                if (bytesReceived > 0)
                {
                    Debug.LogFormat("Receive {0} bytes from server.", bytesReceived);
                    RingBuffer.WriteBuffer(ReceiveBuffer, 0, bytesReceived);
                    ProcessData();
                }
                Receive();
            }
            catch (Exception e)
            {
                ProcessException(e);
            }
        }

        /// <summary>
        /// Marks the client disconnected, raising OnDisconnect, before shutting the socket down;
        /// errors while closing are only logged.
        /// </summary>
        public static void Disconnect()
        {
            CheckSocketState();
            if (!Connected)
            {
                Debug.LogFormat("socket NOT connected now, not need disconnected");
                return;
            }
            init = false;
            Connected = false;
            try
            {
                socket?.Shutdown(SocketShutdown.Both);
                socket?.Close();
            }
            catch (Exception e)
            {
                Debug.LogErrorFormat("Socket close fail, e:{0}", e.Message);
            }
            Debug.LogFormat("socket disconnected success");
        }

        /// <summary>
        /// Loops so that several messages arriving in one receive are all delivered. Each pass
        /// peeks the 4-byte length without consuming it, so a header whose payload has not fully
        /// arrived stays in place for the next receive. A length outside 0..4092 can never fit the
        /// buffer, so everything buffered is dropped and the connection is closed.
        /// </summary>
        static void ProcessData()
        {
            while (true)
            {
                if (RingBuffer.DataLength < LENGTH_BYTE_SIZE)
                {
                    return;
                }
                var lengthBytes = RingBuffer.GetRange(0, LENGTH_BYTE_SIZE);
                var length = DeserializeInteger(lengthBytes);
                if (length < 0 || length > RING_BUFFER_LENGTH - LENGTH_BYTE_SIZE)
                {
                    Debug.LogErrorFormat("invalid message length:{0}", length);
                    RingBuffer.Skip(RingBuffer.DataLength);
                    Disconnect();
                    return;
                }
                if (RingBuffer.DataLength < LENGTH_BYTE_SIZE + length)
                {
                    // Don't have integrity data
                    return;
                }
                RingBuffer.Skip(LENGTH_BYTE_SIZE);
                // Get bytes from buffer
                var data = new byte[length];
                RingBuffer.ReadBuffer(data, 0, length);
                SocketEvent.OnReceive.Invoke(data);
            }
        }

        /// <summary>
        /// BitConverter uses the machine's byte order, so reversing gives big-endian on a
        /// little-endian machine. For example, 300 goes out as 00 00 01 2C.
        /// </summary>
        static byte[] SerializeInteger(int integer)
        {
            var integerBytes = BitConverter.GetBytes(integer);
            Array.Reverse(integerBytes);
            return integerBytes;
        }

        /// <summary>
        /// Reverses the array in place, changing the caller's bytes; ProcessData passes a fresh
        /// copy from GetRange.
        /// </summary>
        static int DeserializeInteger(byte[] integerBytes)
        {
            Array.Reverse(integerBytes);
            return BitConverter.ToInt32(integerBytes, 0);
        }

        /// <summary>
        /// Errors are logged and raised as OnError, so a connect that fails is heard; the state
        /// re-check is what turns a dead socket into OnDisconnect.
        /// </summary>
        static void ProcessException(Exception e)
        {
            Debug.LogErrorFormat("ProcessException:{0}", e);
            CheckSocketState();
            SocketEvent.OnError.Invoke(e);
        }
    }
}
