extern alias server;
// The test run's one game-server stand-in (started when the test assembly loads, on the ports servers.json names)
// and the game booted as the program boots it, for the network tests.
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text.Json.Nodes;
using EvroVan.Common;
using EvroVan.Manager;
using UnityEngine;
using Xunit;

public static class GameServerFixture
{
    public static server::GameServer.Server Server { get; private set; }
    public static int SocketPort { get; private set; }

    /// <summary>The folder the server serves at /resource/: a copy of the shipped configs with pk.json published anew.</summary>
    public static string CdnRoot { get; private set; }

    /// <summary>Why the server could not start (the other tests of the assembly still run).</summary>
    static Exception startError;

    [ModuleInitializer]
    internal static void StartServer()
    {
        try { Start(); }
        catch (Exception e) { startError = e; }
    }

    static void Start()
    {
        var configs = Path.Combine(AppContext.BaseDirectory, "Assets", "Resources", "common", "configs");
        // Free ports of this machine, written into this test build's servers.json, so that test runs side by side
        // and a running server stand-in do not collide.
        var httpPort = FreePort();
        SocketPort = FreePort();
        File.WriteAllText(Path.Combine(configs, "servers.json"), new JsonObject {
            ["http"] = new JsonArray($"http://127.0.0.1:{httpPort}"), ["socket"] = new JsonArray($"127.0.0.1:{SocketPort}"),
            ["cdn"] = new JsonArray($"http://127.0.0.1:{httpPort}"), ["facebook"] = new JsonArray($"http://127.0.0.1:{httpPort}/facebook/")}.ToJsonString());

        CdnRoot = Path.Combine(Path.GetTempPath(), "network-tests-cdn-" + Environment.ProcessId);
        Directory.CreateDirectory(Path.Combine(CdnRoot, "configs"));
        foreach (var file in Directory.GetFiles(configs, "*.json"))
            File.Copy(file, Path.Combine(CdnRoot, "configs", Path.GetFileName(file)), true);
        PublishNewPkConfig();

        Server = new server::GameServer.Server(httpPort, SocketPort, CdnRoot);
        Server.Start();
        AppDomain.CurrentDomain.ProcessExit += (_, _) =>
        {
            Server.Dispose();
            Directory.Delete(CdnRoot, true);
        };
    }

    static int FreePort()
    {
        var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        listener.Start();
        var port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    /// <summary>The CDN's pk.json gets PkEnergyCost + 1, and the CDN manifest (which lists itself) a newer version of both.</summary>
    static void PublishNewPkConfig()
    {
        var pkPath = Path.Combine(CdnRoot, "configs", "pk.json");
        var pk = JsonNode.Parse(File.ReadAllText(pkPath)).AsArray();
        foreach (var row in pk)
            if ((string)row["id"] == "PkEnergyCost")
                row["value"] = (int.Parse((string)row["value"]) + 1).ToString();
        File.WriteAllText(pkPath, pk.ToJsonString());

        var manifestPath = Path.Combine(CdnRoot, "configs", "resources_version.json");
        var manifest = JsonNode.Parse(File.ReadAllText(manifestPath));
        var version = (long)manifest["version"] + 1;
        manifest["version"] = version;
        var items = manifest["data"].AsArray();
        foreach (var name in new[] { "pk", "resources_version" })
        {
            var old = System.Linq.Enumerable.FirstOrDefault(items, item => (string)item["name"] == name);
            if (old != null)
                items.Remove(old);
            items.Add(new JsonObject { ["name"] = name, ["type"] = "configs", ["version"] = version, ["remotePath"] = $"configs/{name}.json" });
        }
        File.WriteAllText(manifestPath, manifest.ToJsonString());
    }

    /// <summary>
    /// Boots the game as the host does (a GameManager on a new GameObject), unless a booted game is still running
    /// (the game starts its services once a process), and runs its deferred start as Home does.
    /// </summary>
    public static void BootGame()
    {
        Assert.Null(startError);
        if (!GameManager.inited || Constant.Facade == null || !UnityEngine.Object.FindObjectOfType<GameManager>())
        {
            Engine.Reset(Path.Combine(Path.GetTempPath(), "network-tests-" + Guid.NewGuid().ToString("N")));
            GameManager.inited = false;
            new GameObject("GameManager").AddComponent<GameManager>();
            RunUntil(() => GameManager.inited && Constant.Facade != null);
        }
        GameManager.AsyncInit();
        Engine.Run(null, 1f);
    }

    /// <summary>A user's press on the button at that path under the window, as the view wires it: it must be on screen and interactable.</summary>
    public static void Press(Component window, string path)
    {
        var button = window.transform.Find(path).GetComponent<UnityEngine.UI.Button>();
        Assert.True(button.IsActive() && button.IsInteractable(), path + " cannot be pressed");
        button.OnPointerClick(new UnityEngine.EventSystems.PointerEventData(null));
    }

    public static void RunUntil(Func<bool> done, float seconds = 10f, bool realTime = true)
    {
        Engine.Run(done, seconds, realTime);
        Assert.True(done(), "the game did not get there in " + seconds + " s");
    }
}
