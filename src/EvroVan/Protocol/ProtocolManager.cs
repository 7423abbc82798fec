/*
 * Frames outgoing and incoming socket data as a UTF-8 protocol name, one '|' byte, then the
 * protobuf payload. Request builds such a frame and passes it to SocketClient.Send. Init
 * subscribes OnReceive to the socket's receive event. OnReceive splits each frame at the first '|'
 * and hands the name and payload to ProtocolDispatcher. Init must be called before replies can be
 * dispatched.
 */
using System;
using System.Text;
using UnityEngine;
using Elvinex.Socket;
using UnityEngine.Events;

namespace EvroVan.Protocol
{
    /// <summary>
    /// 协议管理器
    /// </summary>
    public static class ProtocolManager {

        public static void Init()
        {
            SocketEvent.OnReceive.AddListener(OnReceive);
        }
        
        /// <summary>
        /// 发送请求
        /// </summary>
        /// <remarks>
        /// 数据格式： 协议名 + 分隔符'|' + 协议包体
        /// </remarks>
        /// <param name="protocolName">协议包名</param>
        /// <param name="protocolData">协议数据</param>
        public static void Request(string protocolName, byte[] protocolData)
        {
            byte[] nameBytes = Encoding.UTF8.GetBytes(protocolName);
            // Example: name "s_login" is 7 bytes, and with a 3-byte payload the buffer is 7 + 1 +
            // 3 = 11 bytes, with '|' at index 7 and the payload at indexes 8 to 10.
            byte[] sendBytes = new byte[nameBytes.Length + 1 + protocolData.Length];
            Array.Copy(nameBytes, 0, sendBytes, 0, nameBytes.Length);
            sendBytes[protocolName.Length] = SPLIT_BYTE;
            Array.Copy(protocolData, 0, sendBytes, nameBytes.Length + 1, protocolData.Length);
            // 发送协议
            SocketClient.Send(sendBytes);
        }

        /// <summary>
        /// 服务器数据分发
        /// </summary>
        /// <param name="receiveBytes"></param>
        private static void OnReceive(byte[] receiveBytes)
        {
            // 数据分离,清理
            int splitIndex = Array.IndexOf(receiveBytes, SPLIT_BYTE);
            // Array.IndexOf finds the first '|', so a name must not contain '|', while payload
            // bytes equal to 124 after it are kept intact.
            if (splitIndex < 0) {
                Debug.LogError("can't find SPLIT_BYTE");
                return;
            }
            // Example: an 11-byte frame with '|' at index 7 gives a 7-byte name and 11 - 7 - 1 = 3
            // payload bytes; a frame ending in '|' gives an empty payload.
            int protocolLength = splitIndex;
            int protocolDatalength = receiveBytes.Length - splitIndex - 1;
            byte[] protocolBytes = new byte[protocolLength];
            byte[] protocolData = new byte[protocolDatalength];
            Array.Copy(receiveBytes, 0, protocolBytes, 0, protocolLength);
            Array.Copy(receiveBytes, splitIndex + 1, protocolData, 0, protocolDatalength);
            
            string protocolName = Encoding.UTF8.GetString(protocolBytes);
            ProtocolDispatcher.ProcessProtocolData(protocolName, protocolData);
        }
        
        /// <summary>
        /// The value is the ASCII and UTF-8 code of the '|' character, the only separator either
        /// direction uses.
        /// </summary>
        private const byte SPLIT_BYTE = 124; // '|' 
    }

}
