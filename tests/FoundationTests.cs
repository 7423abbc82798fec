/*
 * Exercises basic client pieces: a byte ring buffer, conversion of config strings by field name,
 * random and time helpers, the bean container's field injection, and the static socket client. The
 * container and socket tests first boot the game through GameServerFixture. The socket tests then
 * use reflection to reach SocketClient's private static fields, pointing it at a loopback
 * TcpListener or at a host name that cannot be resolved. In finally blocks they restore the
 * fields, listeners and subscriptions they changed, so later tests see the client as it was.
 */
using Elvinex.Socket;
using Elvinex.Util;
using EvroVan.Manager;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using Elvinex.BeanContainer;
using EvroVan.Service.Impl;
using Xunit;

public class FoundationTests {
    [Fact]
    public void RingBufferKeepsFramesInOrderAcrossTheArrayEnd() {
        // Reading all six bytes moves the read position to 6, so the four bytes written next run
        // past the end of the 8-byte array and wrap to its start.
        var ring = new RingBuffer(8);
        ring.WriteBuffer(new byte[] {1, 2, 3, 4, 5, 6}, 0, 6);
        var first = new byte[6];
        ring.ReadBuffer(first, 0, 6);
        ring.WriteBuffer(new byte[] {7, 8, 9, 10}, 0, 4);
        // GetRange counts from the oldest unread byte, not from index 0 of the array, and only
        // peeks: DataLength is still 4 afterwards.
        Assert.Equal(new byte[] {7, 8}, ring.GetRange(0, 2));
        Assert.Equal(4, ring.DataLength);
        var second = new byte[4];
        ring.ReadBuffer(second, 0, 4);
        Assert.Equal(new byte[] {7, 8, 9, 10}, second);
        Assert.Equal(0, ring.DataLength);
    }

    [Fact]
    public void RingBufferDropsAWriteLargerThanItsFreeSpaceWhole() {
        var ring = new RingBuffer(4);
        ring.WriteBuffer(new byte[] {1, 2, 3}, 0, 3);
        // Three of the four bytes are in use, leaving one free; the two-byte write does not fit
        // and none of it is stored, so DataLength stays 3.
        ring.WriteBuffer(new byte[] {4, 5}, 0, 2);
        Assert.Equal(3, ring.DataLength);
    }

    [Fact]
    public void JsonUtilSetValueConvertsConfigStrings() {
        // SetValue sets a static member of GameConfig by name from a config string, converting it
        // to the member's type: "7" becomes an int and "[10,20]" becomes an int array.
        JsonUtil.SetValue(typeof(GameConfig), "MaxEnergy", "7");
        JsonUtil.SetValue(typeof(GameConfig), "WatchCoinAdReward", "[10,20]");
        Assert.Equal(7, GameConfig.MaxEnergy);
        Assert.Equal(new[] {10, 20}, GameConfig.WatchCoinAdReward);

        // The configs write decimals with a point, whatever the device's language.
        var culture = CultureInfo.CurrentCulture;
        // The current culture and the original value are saved so the finally block can put both
        // back for later tests that read GameConfig.
        var probability = GameConfig.AppearPieceProbability;
        try {
            // de-DE uses a comma as its decimal separator, so a culture-dependent parse would not
            // read "0.25" as 0.25.
            CultureInfo.CurrentCulture = CultureInfo.GetCultureInfo("de-DE");
            JsonUtil.SetValue(typeof(GameConfig), "AppearPieceProbability", "0.25");
            Assert.Equal(0.25f, GameConfig.AppearPieceProbability);
        } finally {
            CultureInfo.CurrentCulture = culture;
            // The restored value is formatted with the invariant culture, so it has a decimal
            // point that SetValue reads back as the same float.
            JsonUtil.SetValue(typeof(GameConfig), "AppearPieceProbability", probability.ToString(CultureInfo.InvariantCulture));
        }
    }

    [Fact]
    public void RandomAndTimeUtilitiesGiveTheResultsTheirCallersAskFor() {
        // A probability of 100 (of 0-100) always happens.
        Assert.True(Enumerable.Range(0, 3000).All(_ => RandomUtil.RandomByProbability(100)));
        // A timestamp in seconds, mid-June 2021 in every time zone, gives its month.
        Assert.Equal("Jun", TimeUtil.GetTimeMMM(1623715200f));
    }

    [Fact]
    public void BeanContainerFillsEveryAutowiredFieldOfTheServicesAndRunsTheirInit() {
        // BootGame reuses a game that is still running, so the services resolved here are the ones
        // wired at its startup.
        GameServerFixture.BootGame();
        foreach (var service in new object[] {BeanContainer.Resolve<TaskServiceImpl>(), BeanContainer.Resolve<AchievementServiceImpl>()}) {
            Assert.NotNull(service);
            // Both public and non-public instance fields are scanned. NotEmpty guards against the
            // check passing vacuously when no field carries the attribute.
            var wired = service.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance)
                .Where(f => f.GetCustomAttribute<AutowiredAttribute>() != null).ToList();
            Assert.NotEmpty(wired);
            Assert.All(wired, f => Assert.NotNull(f.GetValue(service)));
        }
        // A non-empty task list shows the service was initialised with its data, beyond just
        // having its dependencies filled.
        Assert.NotEmpty(BeanContainer.Resolve<TaskServiceImpl>().ListAllTaskVo());
    }

    // The socket client against a server of the test's own on this machine (its address set as Init sets it).
    static readonly Type Client = typeof(SocketClient);

    /// <summary>
    /// GetField returns null for a wrong name, so a renamed field makes this throw a
    /// NullReferenceException.
    /// </summary>
    static object ClientField(string name) => Client.GetField(name, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);

    static void SetClientField(string name, object value) => Client.GetField(name, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, value);

    [Fact]
    public void SocketClientSeesTheServerCloseAndStartsTheNextConnectionClean() {
        GameServerFixture.BootGame();
        // Port 0 lets the operating system pick a free port; LocalEndpoint then carries that port
        // and becomes the client's remote end point.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        // These are process-wide statics, so their current values are kept and restored in
        // finally.
        var (address, endPoint) = (ClientField("ipAddress"), ClientField("remoteEndPoint"));
        int disconnects = 0;
        var received = new List<string>();
        UnityEngine.Events.UnityAction onDisconnect = () => disconnects++;
        UnityEngine.Events.UnityAction<byte[]> onReceive = data => received.Add(Encoding.UTF8.GetString(data));
        SocketEvent.OnDisconnect.AddListener(onDisconnect);
        SocketEvent.OnReceive.AddListener(onReceive);
        try {
            SetClientField("ipAddress", IPAddress.Loopback);
            SetClientField("remoteEndPoint", listener.LocalEndpoint);
            SocketClient.Connect();
            using (var first = listener.AcceptTcpClient()) {
                GameServerFixture.RunUntil(() => SocketClient.Connected);
                // The first four bytes are a big-endian length, as the later 0,0,0,2 frame
                // carrying "ok" shows. Here the length is 10, but only two payload bytes follow,
                // so the client is left holding an incomplete frame when the connection drops.
                first.GetStream().Write(new byte[] {0, 0, 0, 10, (byte) 'a', (byte) 'b'}); // a message cut short
                UnityEngine.Engine.Run(null, 1f); // the client takes in the cut-short bytes (anything it sent is left unread)
            } // the server closes its side
            // Exactly one disconnect event together with Connected being false shows the client
            // noticed the server's close.
            GameServerFixture.RunUntil(() => disconnects == 1 && !SocketClient.Connected);

            SocketClient.Connect();
            using var second = listener.AcceptTcpClient();
            GameServerFixture.RunUntil(() => SocketClient.Connected);
            second.GetStream().Write(new byte[] {0, 0, 0, 2, (byte) 'o', (byte) 'k'});
            GameServerFixture.RunUntil(() => received.Count > 0);
            // Received holding only "ok" shows that no leftover bytes from the first connection
            // were joined to the new frame.
            Assert.Equal(new[] {"ok"}, received);
        } finally {
            SocketEvent.OnDisconnect.RemoveListener(onDisconnect);
            SocketEvent.OnReceive.RemoveListener(onReceive);
            // The client is disconnected before the old address fields return, and before Stop
            // closes the listener.
            SocketClient.Disconnect();
            SetClientField("ipAddress", address);
            SetClientField("remoteEndPoint", endPoint);
            listener.Stop();
        }
    }

    [Fact]
    public void SocketClientInitOutlivesAServerNameThatCannotBeResolved() {
        GameServerFixture.BootGame();
        // serverConfigList maps a server kind to its address strings; the "socket" entry is
        // swapped here and the original list is put back in finally.
        var servers = (Dictionary<string, List<string>>) typeof(ServerConfig).GetField("serverConfigList", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        var (urls, init, address, endPoint) = (servers["socket"], ClientField("init"), ClientField("ipAddress"), ClientField("remoteEndPoint"));
        // A name longer than DNS allows fails to resolve at once, without a query leaving the machine.
        var host = new string('a', 300);
        // A ConcurrentQueue accepts entries from whatever thread the log callback runs on.
        var logs = new ConcurrentQueue<(string message, UnityEngine.LogType type)>();
        UnityEngine.Application.LogCallback onLog = (message, stack, type) => logs.Enqueue((message, type));
        UnityEngine.Application.logMessageReceived += onLog;
        try {
            servers["socket"] = new List<string> {host + ":1"};
            // The init flag and address fields are cleared so that Init runs as it does on a first
            // start.
            SetClientField("init", false);
            SetClientField("ipAddress", null);
            SetClientField("remoteEndPoint", null);
            SocketClient.Init();
            // Connect is tried only after the error naming the host has been logged, so it meets
            // the failed resolution rather than a lookup that is still running.
            GameServerFixture.RunUntil(() => logs.Any(l => l.type == UnityEngine.LogType.Error && l.message.Contains(host)));
            SocketClient.Connect();
            Assert.False(SocketClient.Connected);
            // With no end point resolved, Connect logs this message and stays disconnected without
            // throwing.
            Assert.Contains(logs, l => l.message == "dns parse not finish or fail");
        } finally {
            UnityEngine.Application.logMessageReceived -= onLog;
            servers["socket"] = urls;
            SetClientField("init", init);
            SetClientField("ipAddress", address);
            SetClientField("remoteEndPoint", endPoint);
        }
    }
}
