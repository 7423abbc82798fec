// Stand-in for the game servers' store: accounts, tokens, seasons, season cups and backups, kept in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace GameServer
{
    public class User
    {
        public int Id;
        public string Nickname;
        public string AvatarUrl = "";
        public int Type = 2; // the client's UserType: 1 normal, 2 temp (guest)
        public int BindType; // the client's UserBindType: 0 none, 1 facebook
        public string BindId;
        public string Backup;
    }

    public class PlaySeason
    {
        public int Cup;
        public bool Awarded;
    }

    public class State
    {
        public readonly object Sync = new object();
        public string CdnRoot { get; }
        public string HttpBase { get; set; }

        // Seasons are numbered from SeasonOrigin on, each SeasonLength long.
        public DateTime SeasonOrigin = new DateTime(2024, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        public TimeSpan SeasonLength = TimeSpan.FromDays(7);
        /// <summary>How long a token issued from now on stays valid.</summary>
        public TimeSpan TokenLifetime = TimeSpan.FromDays(30);

        readonly Dictionary<int, User> users = new Dictionary<int, User>();
        readonly Dictionary<string, (int userId, DateTime expires)> tokens = new Dictionary<string, (int, DateTime)>();
        readonly Dictionary<(int season, int user), PlaySeason> cups = new Dictionary<(int, int), PlaySeason>();
        int nextUserId = 1000;

        public State(string cdnRoot)
        {
            CdnRoot = cdnRoot;
        }

        public User NewUser(int type, string nickname)
        {
            var user = new User { Id = ++nextUserId, Type = type };
            user.Nickname = nickname ?? "Guest" + user.Id;
            users[user.Id] = user;
            return user;
        }

        public User FindByBinding(int bindType, string bindId)
        {
            return users.Values.FirstOrDefault(u => u.BindType == bindType && u.BindId == bindId);
        }

        public string IssueToken(User user)
        {
            var token = Guid.NewGuid().ToString("N");
            tokens[token] = (user.Id, DateTime.UtcNow + TokenLifetime);
            return token;
        }

        /// <summary>The user a live token belongs to, or null (unknown or expired).</summary>
        public User UserOf(string token)
        {
            if (token == null || !tokens.TryGetValue(token, out var t) || DateTime.UtcNow >= t.expires)
                return null;
            return users[t.userId];
        }

        /// <summary>The user of a token that was issued here but has expired, or null.</summary>
        public User ExpiredUserOf(string token)
        {
            return token != null && tokens.TryGetValue(token, out var t) && UserOf(token) == null ? users[t.userId] : null;
        }

        public int CurrentSeasonId()
        {
            return (int)((DateTime.UtcNow - SeasonOrigin).Ticks / SeasonLength.Ticks) + 1;
        }

        public object Season(int id)
        {
            if (id < 1) return null;
            var start = SeasonOrigin + TimeSpan.FromTicks(SeasonLength.Ticks * (id - 1));
            return new { id, startTime = Millis(start), endTime = Millis(start + SeasonLength) };
        }

        static long Millis(DateTime t) => new DateTimeOffset(t).ToUnixTimeMilliseconds();

        public PlaySeason GetCups(int seasonId, int userId)
        {
            return cups.TryGetValue((seasonId, userId), out var p) ? p : null;
        }

        /// <summary>The user's cups in the current season; a season starts at the game's DefaultCupRewards.</summary>
        public int CurrentCups(int userId)
        {
            return GetCups(CurrentSeasonId(), userId)?.Cup ?? DefaultCups();
        }

        /// <summary>Adds (or takes) cups in a season, never below zero, as the client's trophy count does.</summary>
        public PlaySeason AddCups(int userId, int seasonId, int diff)
        {
            if (!cups.TryGetValue((seasonId, userId), out var p))
                cups[(seasonId, userId)] = p = new PlaySeason { Cup = DefaultCups() };
            p.Cup = Math.Max(0, p.Cup + diff);
            return p;
        }

        public List<(User user, int cup)> Ranking(int seasonId)
        {
            return cups.Where(c => c.Key.season == seasonId)
                .Select(c => (users[c.Key.user], c.Value.Cup))
                .OrderByDescending(r => r.Cup).ThenBy(r => r.Item1.Id)
                .ToList();
        }

        // ---- what the server reads from the game's own configs (the CDN folder) ----

        static readonly JsonSerializerOptions CaseInsensitive = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };

        class ConfigRow { public string Id { get; set; } public string Value { get; set; } }
        class SongRow { public int Id { get; set; } }

        T ReadConfig<T>(string name) where T : class
        {
            var path = Path.Combine(CdnRoot, "configs", name + ".json");
            return File.Exists(path) ? JsonSerializer.Deserialize<T>(File.ReadAllText(path), CaseInsensitive) : null;
        }

        string PkValue(string id)
        {
            return ReadConfig<List<ConfigRow>>("pk")?.FirstOrDefault(r => r.Id == id)?.Value;
        }

        public int DefaultCups()
        {
            return int.TryParse(PkValue("DefaultCupRewards"), out var v) ? v : 0;
        }

        /// <summary>Cups won for a ranking (1..4), by pk.json's WinCupRewards; 0 when the config has none.</summary>
        public int CupsForRanking(int ranking)
        {
            var value = PkValue("WinCupRewards");
            var rewards = value == null ? new int[0] : JsonSerializer.Deserialize<int[]>(value);
            return ranking >= 1 && ranking <= rewards.Length ? rewards[ranking - 1] : 0;
        }

        public List<int> SongIds()
        {
            return ReadConfig<List<SongRow>>("songs")?.Select(s => s.Id).ToList() ?? new List<int>();
        }
    }
}
