// Stand-in for the game's PK room server: frames of a 4-byte big-endian length, then "<message name>|<protobuf bytes>".
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using EvroVan.Protocol;
using Google.Protobuf;

namespace GameServer
{
    public class RoomServer
    {
        const int RoomSize = 4;
        /// <summary>Seconds a room that is not full waits for players after it opened (the client gives up at 15).</summary>
        const int WaitSeconds = 5;

        class Session
        {
            public TcpClient Client;
            public Stream Stream;
            public User User;
            public Room Room;
            public uint CatId;
            public bool Ready, Loaded, Over, Finished;
            public uint Score;
        }

        class Room
        {
            public uint Id;
            public bool Started, Playing, Waited;
            public readonly List<Session> Members = new List<Session>();
        }

        readonly State state;
        readonly TcpListener listener;
        readonly List<Room> rooms = new List<Room>();
        readonly Random random = new Random();
        uint nextRoomId;

        /// <summary>Seconds the clients count down between c_all_ready and loading the song.</summary>
        public uint CountDownSecond = 3;

        public RoomServer(State state, int port)
        {
            this.state = state;
            listener = new TcpListener(IPAddress.Loopback, port);
        }

        public void Start()
        {
            listener.Start();
            Task.Run(async () =>
            {
                while (true)
                {
                    TcpClient client;
                    try { client = await listener.AcceptTcpClientAsync(); }
                    catch (Exception) { return; }
                    _ = Task.Run(() => Serve(new Session { Client = client, Stream = client.GetStream() }));
                }
            });
        }

        public void Stop()
        {
            listener.Stop();
        }

        void Serve(Session session)
        {
            try
            {
                var header = new byte[4];
                while (true)
                {
                    session.Stream.ReadExactly(header);
                    var length = (header[0] << 24) | (header[1] << 16) | (header[2] << 8) | header[3];
                    var frame = new byte[length];
                    session.Stream.ReadExactly(frame);
                    var split = Array.IndexOf(frame, (byte)'|');
                    if (split < 0)
                        throw new InvalidDataException("frame without '|'");
                    var name = Encoding.UTF8.GetString(frame, 0, split);
                    var body = frame.AsSpan(split + 1).ToArray();
                    Console.WriteLine($"SOCKET <{session.User?.Id}> {name}");
                    lock (state.Sync)
                    {
                        if (!Handle(session, name, body))
                            break;
                    }
                }
            }
            catch (Exception e) when (e is IOException || e is EndOfStreamException || e is ObjectDisposedException || e is InvalidDataException)
            {
                Console.WriteLine($"SOCKET <{session.User?.Id}> closed: {e.Message}");
            }
            lock (state.Sync)
            {
                Leave(session);
            }
            session.Client.Close();
        }

        /// <summary>Answers one message; false closes the connection.</summary>
        bool Handle(Session session, string name, byte[] body)
        {
            if (name == "s_login")
            {
                var login = s_login.Parser.ParseFrom(body);
                var user = state.UserOf(login.Token);
                if (user == null || user.Id != login.UserId)
                    return false; // unknown token or someone else's: refuse the connection
                session.User = user;
                Send(session, "c_login", new c_login());
                return true;
            }
            if (session.User == null)
                return false;

            var room = session.Room;
            switch (name)
            {
                case "s_enter_room":
                    Leave(session);
                    session.CatId = s_enter_room.Parser.ParseFrom(body).CatId;
                    session.Ready = session.Loaded = session.Over = session.Finished = false;
                    session.Score = 0;
                    room = rooms.FirstOrDefault(r => !r.Started && r.Members.Count < RoomSize);
                    if (room == null)
                    {
                        rooms.Add(room = new Room { Id = ++nextRoomId });
                        Task.Delay(WaitSeconds * 1000).ContinueWith(_ => { lock (state.Sync) { room.Waited = true; CheckAllReady(room); } });
                    }
                    Send(session, "c_enter_room", new c_enter_room { RoomId = room.Id });
                    foreach (var other in room.Members)
                    {
                        Send(session, "c_user_in", UserIn(other));
                        Send(other, "c_user_in", UserIn(session));
                    }
                    room.Members.Add(session);
                    session.Room = room;
                    break;
                case "s_user_ready" when room != null && !room.Started:
                    session.Ready = true;
                    Broadcast(room, session, "c_user_ready", new c_user_ready { UserId = (uint)session.User.Id });
                    CheckAllReady(room);
                    break;
                case "s_loading_complete" when room != null && room.Started && !room.Playing:
                    session.Loaded = true;
                    if (room.Members.All(m => m.Loaded))
                    {
                        room.Playing = true;
                        Broadcast(room, null, "c_game_start", new c_game_start());
                    }
                    break;
                case "s_score_sync" when room != null && room.Started && !session.Over:
                    session.Score = s_score_sync.Parser.ParseFrom(body).Score;
                    Broadcast(room, session, "c_score_sync", new c_score_sync { UserId = (uint)session.User.Id, Score = session.Score });
                    break;
                case "s_user_over" when room != null && room.Started && !session.Over:
                    session.Finished = s_user_over.Parser.ParseFrom(body).Finish;
                    UserOver(room, session);
                    break;
                case "s_exit_room":
                case "s_logout":
                    Leave(session);
                    if (name == "s_logout")
                        session.User = null;
                    break;
                default:
                    Console.WriteLine($"SOCKET ignored {name} (room {room?.Id}, started {room?.Started})");
                    break;
            }
            return true;
        }

        c_user_in UserIn(Session s) => new c_user_in
        {
            UserId = (uint)s.User.Id, CatId = s.CatId, Nickname = s.User.Nickname,
            AvatarUrl = s.User.AvatarUrl ?? "", Cup = (uint)state.CurrentCups(s.User.Id),
        };

        void CheckAllReady(Room room)
        {
            if (room.Started || room.Members.Count == 0 || !room.Members.All(m => m.Ready)
                || (room.Members.Count < RoomSize && !room.Waited))
                return;
            var songs = state.SongIds();
            if (songs.Count == 0)
            {
                Console.Error.WriteLine("no songs in the CDN's configs/songs.json: cannot pick the room's song");
                return;
            }
            room.Started = true;
            Broadcast(room, null, "c_all_ready", new c_all_ready { SongId = (uint)songs[random.Next(songs.Count)], CountDownSecond = CountDownSecond });
        }

        /// <summary>
        /// One player's end: one who ran out or left takes the lowest place still free, below all who finished; one who
        /// finished ranks by score above those still playing with less. Cups for the place go to the player's current season.
        /// </summary>
        void UserOver(Room room, Session session)
        {
            session.Over = true;
            var ranking = session.Finished
                ? 1 + room.Members.Count(m => m != session && (!m.Over || m.Finished) && m.Score > session.Score)
                : room.Members.Count(m => m == session || !m.Over || m.Finished);
            state.AddCups(session.User.Id, state.CurrentSeasonId(), state.CupsForRanking(ranking));
            Broadcast(room, null, "c_user_over", new c_user_over
            {
                UserId = (uint)session.User.Id, Score = session.Score, Ranking = (uint)ranking, Finish = session.Finished,
            });
            CheckGameOver(room);
        }

        void CheckGameOver(Room room)
        {
            if (!room.Started || !room.Members.All(m => m.Over))
                return;
            Broadcast(room, null, "c_game_over", new c_game_over());
            foreach (var m in room.Members)
                m.Room = null;
            room.Members.Clear();
            rooms.Remove(room);
        }

        void Leave(Session session)
        {
            var room = session.Room;
            if (room == null)
                return;
            if (room.Started && !session.Over && session.User != null)
            {
                session.Finished = false; // leaving a running game ends it for that player
                UserOver(room, session);
                if (session.Room == null)
                    return;
            }
            room.Members.Remove(session);
            session.Room = null;
            Broadcast(room, null, "c_user_out", new c_user_out { UserId = (uint)session.User.Id });
            if (room.Members.Count == 0)
                rooms.Remove(room);
            else if (room.Started)
                CheckGameOver(room);
            else
                CheckAllReady(room);
        }

        void Broadcast(Room room, Session except, string name, IMessage message)
        {
            foreach (var m in room.Members.ToList())
                if (m != except)
                    Send(m, name, message);
        }

        static void Send(Session session, string name, IMessage message)
        {
            var nameBytes = Encoding.UTF8.GetBytes(name + "|");
            var body = message.ToByteArray();
            var length = nameBytes.Length + body.Length;
            var frame = new byte[4 + length];
            frame[0] = (byte)(length >> 24); frame[1] = (byte)(length >> 16); frame[2] = (byte)(length >> 8); frame[3] = (byte)length;
            nameBytes.CopyTo(frame, 4);
            body.CopyTo(frame, 4 + nameBytes.Length);
            try
            {
                session.Stream.Write(frame);
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException)
            {
                Console.WriteLine($"SOCKET send {name} to <{session.User?.Id}> failed: {e.Message}");
            }
        }
    }
}
