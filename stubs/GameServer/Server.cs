// Stand-in for the game's servers as one object: the HTTP API/CDN and the PK room socket over one shared State.
using System;
using System.IO;

namespace GameServer
{
    public class Server : IDisposable
    {
        public State State { get; }
        public HttpApi Http { get; }
        public RoomServer Rooms { get; }

        public Server(int httpPort, int socketPort, string cdnRoot)
        {
            State = new State(cdnRoot) { HttpBase = $"http://127.0.0.1:{httpPort}" };
            Http = new HttpApi(State, httpPort);
            Rooms = new RoomServer(State, socketPort);
        }

        public void Start()
        {
            Http.Start();
            Rooms.Start();
        }

        public void Dispose()
        {
            Http.Stop();
            Rooms.Stop();
        }

        /// <summary>The game's shipped Resources "common" folder (src/Assets/Resources/common), looked up from here upwards.</summary>
        public static string FindShippedResources()
        {
            foreach (var start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
            {
                for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
                {
                    var candidate = Path.Combine(dir.FullName, "src", "Assets", "Resources", "common");
                    if (Directory.Exists(candidate))
                        return candidate;
                }
            }
            return Path.Combine(Directory.GetCurrentDirectory(), "src", "Assets", "Resources", "common");
        }
    }
}
