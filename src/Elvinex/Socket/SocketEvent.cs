/*
 * Holds the shared event objects through which the socket client reports a connection, each
 * complete received message payload and a disconnect, so handlers subscribe here rather than to
 * the client itself.
 */
using Elvinex.Util;
using System;
using UnityEngine;

namespace Elvinex.Socket
{
    public static class SocketEvent
    {
        public static readonly SocketConnectEvent OnConnect = new SocketConnectEvent();
        public static readonly SocketReceiveEvent OnReceive = new SocketReceiveEvent();
        public static readonly SocketErrorEvent OnError = new SocketErrorEvent();
        public static readonly SocketDisconnectEvent OnDisconnect = new SocketDisconnectEvent();
    }

    /// <summary>
    /// Each event type fixes its payload: none for connect and disconnect, the message bytes for
    /// receive, and an exception for error.
    /// </summary>
    public class SocketConnectEvent : MainThreadUnityEvent { }
    public class SocketErrorEvent : MainThreadUnityEvent<Exception> { }
    public class SocketReceiveEvent : MainThreadUnityEvent<byte[]> { }
    public class SocketDisconnectEvent : MainThreadUnityEvent { }
}
