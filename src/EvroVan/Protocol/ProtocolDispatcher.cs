/*
 * Routes each incoming server message by its protocol name to a handler that parses the protobuf
 * bytes, logs the result, and raises the matching static UnityEvent in ProtocolEvent. Init must
 * run once before any ProcessProtocolData call, because the handler table starts empty and is
 * filled only by RegisterProtoMethod. A second Init call would make Dictionary.Add throw
 * ArgumentException on the first name already present. ProtocolManager calls ProcessProtocolData
 * after it splits a received frame into name and payload. Handlers run synchronously on the
 * calling thread, so UnityEvent listeners run inside that same call.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace EvroVan.Protocol
{
    public static class ProtocolDispatcher {
        /// <summary>
        /// Keys are the c_ names from ProtocolEnum; each value parses one message type and raises
        /// its event.
        /// </summary>
        private static readonly Dictionary<string, protocolMethod> protocolDictionary = new Dictionary<string, ProtocolDispatcher.protocolMethod>();

        /// <summary>
        /// One handler per protocol; it receives only the payload bytes that follow the '|'
        /// separator.
        /// </summary>
        private delegate void protocolMethod(byte[] protocolData);
        
        public static void Init()
        {
            RegisterProtoMethod();
        }

        public static void ProcessProtocolData(string protocolName, byte[] protocolData)
        {
            // An unregistered name, including any s_ name echoed back, is logged and the payload
            // is dropped without throwing.
            if (!ProtocolDispatcher.protocolDictionary.ContainsKey(protocolName))
            {
                UnityEngine.Debug.LogError("no this protocol:" + protocolName);
                return;
            }
            // Exceptions from parsing or from event listeners propagate to the caller, which here
            // is ProtocolManager.OnReceive.
            protocolDictionary[protocolName](protocolData);
        }
        
        private static void RegisterProtoMethod()
        {
            // All ten registrations repeat one pattern: ParseFrom the bytes into the message type
            // whose name matches the key, log it with a "<<" prefix for inbound traffic, then
            // Invoke the ProtocolEvent field with the same name. A new message needs all three
            // entries: the constant, the event field and its subclass, and this registration.
            ProtocolDispatcher.protocolDictionary.Add(ProtocolEnum.cLogin, delegate (byte[] protocolData)
            {
                // The Google.Protobuf parser throws InvalidProtocolBufferException on malformed
                // bytes; an empty payload parses to a message with default values.
                c_login protobuf_protocol = c_login.Parser.ParseFrom(protocolData);
                // Protobuf messages format through ToString, which produces JSON-like diagnostic
                // text.
                UnityEngine.Debug.LogFormat("<<login: {0}", protobuf_protocol);
                ProtocolEvent.cLogin.Invoke(protobuf_protocol);
            });
            
            ProtocolDispatcher.protocolDictionary.Add(ProtocolEnum.cEnterRoom, delegate (byte[] protocolData)
            {
                c_enter_room protobuf_protocol = c_enter_room.Parser.ParseFrom(protocolData);
                UnityEngine.Debug.LogFormat("<<enter room: {0}", protobuf_protocol);
                ProtocolEvent.cEnterRoom.Invoke(protobuf_protocol);
            });
            
            ProtocolDispatcher.protocolDictionary.Add(ProtocolEnum.cUserIn, delegate (byte[] protocolData)
            {
                c_user_in protobuf_protocol = c_user_in.Parser.ParseFrom(protocolData);
                UnityEngine.Debug.LogFormat("<<user in: {0}", protobuf_protocol);
                ProtocolEvent.cUserIn.Invoke(protobuf_protocol);
            });
            
            ProtocolDispatcher.protocolDictionary.Add(ProtocolEnum.cUserOut, delegate (byte[] protocolData)
            {
                c_user_out protobuf_protocol = c_user_out.Parser.ParseFrom(protocolData);
                UnityEngine.Debug.LogFormat("<<user out: {0}", protobuf_protocol);
                ProtocolEvent.cUserOut.Invoke(protobuf_protocol);
            });
            
            ProtocolDispatcher.protocolDictionary.Add(ProtocolEnum.cUserReady, delegate (byte[] protocolData)
            {
                c_user_ready protobuf_protocol = c_user_ready.Parser.ParseFrom(protocolData);
                UnityEngine.Debug.LogFormat("<<user ready: {0}", protobuf_protocol);
                ProtocolEvent.cUserReady.Invoke(protobuf_protocol);
            });
            
            ProtocolDispatcher.protocolDictionary.Add(ProtocolEnum.cAllReady, delegate (byte[] protocolData)
            {
                c_all_ready protobuf_protocol = c_all_ready.Parser.ParseFrom(protocolData);
                UnityEngine.Debug.LogFormat("<<all ready: {0}", protobuf_protocol);
                ProtocolEvent.cAllReady.Invoke(protobuf_protocol);
            });
            
            ProtocolDispatcher.protocolDictionary.Add(ProtocolEnum.cGameStart, delegate (byte[] protocolData)
            {
                c_game_start protobuf_protocol = c_game_start.Parser.ParseFrom(protocolData);
                UnityEngine.Debug.LogFormat("<<game start: {0}", protobuf_protocol);
                ProtocolEvent.cGameStart.Invoke(protobuf_protocol);
            });
            
            ProtocolDispatcher.protocolDictionary.Add(ProtocolEnum.cScoreSync, delegate (byte[] protocolData)
            {
                c_score_sync protobuf_protocol = c_score_sync.Parser.ParseFrom(protocolData);
                UnityEngine.Debug.LogFormat("<<score sync: {0}", protobuf_protocol);
                ProtocolEvent.cScoreSync.Invoke(protobuf_protocol);
            });
            
            ProtocolDispatcher.protocolDictionary.Add(ProtocolEnum.cUserOver, delegate (byte[] protocolData)
            {
                c_user_over protobuf_protocol = c_user_over.Parser.ParseFrom(protocolData);
                UnityEngine.Debug.LogFormat("<<user over: {0}", protobuf_protocol);
                ProtocolEvent.cUserOver.Invoke(protobuf_protocol);
            });
            
            ProtocolDispatcher.protocolDictionary.Add(ProtocolEnum.cGameOver, delegate (byte[] protocolData)
            {
                c_game_over protobuf_protocol = c_game_over.Parser.ParseFrom(protocolData);
                UnityEngine.Debug.LogFormat("<<game over: {0}", protobuf_protocol);
                ProtocolEvent.cGameOver.Invoke(protobuf_protocol);
            });
        }
    }
}
