/*
 * Signs in, binds accounts, backs up and restores data, reads seasons and rank lists, hot-updates
 * configs and plays PK rooms through the game's client services, and checks each result against
 * the in-process game server's state. All reads of server state go through OnServer, which holds
 * State.Sync, and direct edits take the same lock. One BootedGame, made by xUnit, boots the client
 * once for the class. Tests that need a player clear the saved token and user info and sign in
 * again, so none depends on who was signed in before. The PK tests add RoomBot as a second player
 * that writes the room's framed protocol over TCP.
 */
extern alias server;
// The jobs that talk to the servers, run through the game's own classes against the test run's server stand-in.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using Elvinex.Socket;
using EvroVan.Common.Event;
using EvroVan.DTO;
using EvroVan.Enumeration.Resource;
using EvroVan.Manager;
using EvroVan.Manager.Http;
using EvroVan.Manager.Http.Result;
using EvroVan.Manager.Resource;
using EvroVan.Model;
using EvroVan.Model.Resource;
using EvroVan.Protocol;
using EvroVan.VO;
using Google.Protobuf;
using Xunit;
using static EvroVan.Common.Constant;
using static GameServerFixture;
using Proto = server::EvroVan.Protocol;

/// <summary>
/// xUnit makes one BootedGame before the first test of this class and shares it, so every test here
/// runs in the same booted client with the same saved token and static services.
/// </summary>
public class NetworkTests : IClassFixture<NetworkTests.BootedGame>
{
    /// <summary>The game is booted once for these tests, as one player's session.</summary>
    public class BootedGame
    {
        public BootedGame() => BootGame();
    }

    /// <summary>
    /// The fixture is only taken so that xUnit creates it. Tests reach the client through the
    /// static Facade and the server through State.
    /// </summary>
    public NetworkTests(BootedGame game)
    {
    }

    /// <summary>
    /// State is a reference type, as the assignment to TokenLifetime through this property shows,
    /// so writes through it change the running server.
    /// </summary>
    static server::GameServer.State State => Server.State;

    /// <summary>
    /// Runs the read while holding State.Sync and returns its result. The lambda runs with the lock
    /// held, so it should only read state and never wait on the client.
    /// </summary>
    static T OnServer<T>(Func<server::GameServer.State, T> read)
    {
        lock (State.Sync)
            return read(State);
    }

    /// <summary>
    /// With no saved token and no saved info, InitUserInfo starts a fresh sign-in. The first test
    /// checks that this yields a temp account.
    /// </summary>
    static UserInfo SignInAsGuest()
    {
        Facade.AuthService.clearToken();
        Facade.UserInfoService.clearUserInfo();
        Facade.UserInfoService.InitUserInfo();
        // RunUntil keeps the game running until the callbacks of the sign-in chain have stored the
        // user info.
        RunUntil(() => Facade.UserInfoService.Get() != null);
        return Facade.UserInfoService.Get();
    }

    /// <summary>
    /// Calls the Facebook login request directly with a made-up id and token. On success it saves
    /// the returned token and user, so later calls go out as that account.
    /// </summary>
    static void SignInWithFacebook(string facebookId)
    {
        Facade.AuthService.clearToken();
        Facade.UserInfoService.clearUserInfo();
        Facade.AuthService.FacebookLogin(facebookId, "token-" + facebookId, new BaseResultWebRequestResult<ElvinexLoginResult>(res =>
        {
            Facade.AuthService.SaveToken(res.data.token);
            Facade.UserInfoService.SaveUserInfo(res.data.user);
        }, null));
        RunUntil(() => Facade.UserInfoService.Get() != null);
    }

    [Fact]
    public void GuestLoginThenTokenCheckKeepsTheAccount()
    {
        var guest = SignInAsGuest();
        var token = Facade.AuthService.GetToken();
        // The server maps the saved token back to the account it was issued for. The client's copy
        // must match that account's id and nickname.
        var account = OnServer(s => s.UserOf(token));
        Assert.Equal(UserType.temp, guest.type);
        Assert.Equal(account.Id, guest.id);
        Assert.Equal(account.Nickname, guest.nickname);
        // The client's trophy count must equal the cups the server holds for this guest.
        Assert.Equal(OnServer(s => s.CurrentCups(guest.id)), Facade.TrophyService.Get().Count);

        // Only the info is cleared here and the token is kept, so the next InitUserInfo takes the
        // saved-token path instead of a new sign-in.
        Facade.UserInfoService.clearUserInfo();
        Facade.UserInfoService.InitUserInfo(); // the saved token is checked, then the info loaded again
        RunUntil(() => Facade.UserInfoService.Get() != null);
        Assert.Equal(guest.id, Facade.UserInfoService.Get().id);
        // A still-valid token is kept as it is, and no new one is issued.
        Assert.Equal(token, Facade.AuthService.GetToken());
    }

    [Fact]
    public void ExpiredTokenIsRefreshedForTheSameAccount()
    {
        // A two-second lifetime makes the guest's token expire soon. The finally puts back 30 days
        // even if sign-in throws, so later tests get long-lived tokens.
        State.TokenLifetime = TimeSpan.FromSeconds(2);
        UserInfo guest;
        try { guest = SignInAsGuest(); }
        finally { State.TokenLifetime = TimeSpan.FromDays(30); }
        var expired = Facade.AuthService.GetToken();
        // Expiry has taken effect once the server no longer maps the token to any user.
        RunUntil(() => OnServer(s => s.UserOf(expired)) == null);

        Facade.UserInfoService.clearUserInfo();
        Facade.UserInfoService.InitUserInfo();
        RunUntil(() => Facade.UserInfoService.Get() != null);
        Assert.Equal(guest.id, Facade.UserInfoService.Get().id);
        // The refreshed token differs from the expired one, yet it resolves to the same account.
        Assert.NotEqual(expired, Facade.AuthService.GetToken());
        Assert.Equal(guest.id, OnServer(s => s.UserOf(Facade.AuthService.GetToken())).Id);
    }

    [Fact]
    public void UnknownTokenIsRefusedAndTheClientSignsInAgain()
    {
        Facade.UserInfoService.clearUserInfo();
        // A token the server never issued, with no user info, makes GetFromServer present that
        // token to the server.
        Facade.AuthService.SaveToken("never-issued");
        int failCode = 0;
        // Success is ignored and only the failure code is kept. failCode starts at 0, so RunUntil
        // can tell that an answer has come.
        Facade.UserInfoService.GetFromServer(_ => { }, (code, msg) => failCode = code);
        RunUntil(() => failCode != 0);
        Assert.Equal(-1, failCode); // the server answered NOT_LOGIN

        // InitUserInfo then recovers by signing in again as a new guest, which replaces the
        // refused token.
        Facade.UserInfoService.InitUserInfo();
        RunUntil(() => Facade.UserInfoService.Get() != null);
        Assert.NotEqual("never-issued", Facade.AuthService.GetToken());
        Assert.Equal(UserType.temp, Facade.UserInfoService.Get().type);
    }

    [Fact]
    public void FacebookLoginFromSettingsBindsTheAccountAndKeepsABackup()
    {
        SignInAsGuest();
        // Opens the settings window the way the game does. The cast fails if Show returns a
        // different window type.
        var page = (EvroVan.UI.Setting.Setting)WindowManager.Show("SettingPage", 0.2f, 0f);
        try
        {
            // Calls the button's handler directly. The Facebook SDK's current access token
            // supplies the id that is read below.
            page.OnFacebookLoginClicked();
            // The user type turns normal once the binding has finished on the client.
            RunUntil(() => Facade.UserInfoService.Get()?.type == UserType.normal);
            var facebookId = Facebook.Unity.AccessToken.CurrentAccessToken.UserId;
            var me = Facade.UserInfoService.Get();
            // The server account bound to that Facebook id must be the one the client now holds,
            // and the client's token must resolve to it.
            var account = OnServer(s => s.FindByBinding(1, facebookId));
            Assert.Equal(account.Id, me.id);
            Assert.Equal(UserBindType.facebook, me.bindType);
            Assert.Equal(account.Id, OnServer(s => s.UserOf(Facade.AuthService.GetToken())).Id);
            RunUntil(() => OnServer(_ => account.Backup) != null); // a new account backs the device's data up
        }
        finally
        {
            // The window is removed in finally, so a failed assertion does not leave the settings
            // page open for later tests.
            page.Remove();
        }
    }

    [Fact]
    public void BackupThenRestoreBringsBackTheSavedData()
    {
        // A fresh id gives a newly bound account, not one that another test signed in with.
        SignInWithFacebook("backup-" + Guid.NewGuid().ToString("N"));
        var account = OnServer(s => s.UserOf(Facade.AuthService.GetToken()));
        var coins = Facade.UserService.Get().coin;

        Facade.BackupService.BackupToServer();
        RunUntil(() => OnServer(_ => account.Backup) != null);
        // The backup is stored as JSON text. Its user.coin must equal the coins the client had
        // when BackupToServer ran.
        Assert.Equal(coins, (int)System.Text.Json.Nodes.JsonNode.Parse(account.Backup)["user"]["coin"]);

        // Adding 37 coins locally and then restoring must bring coin back to the backed-up value.
        // RunUntil times out if the restore keeps the extra coins.
        Facade.UserService.IncreaseCoin(37);
        Facade.BackupService.RecoverFromServer();
        RunUntil(() => Facade.UserService.Get().coin == coins);
    }

    [Fact]
    public void RankListsOfTheCurrentAndLastSeasonComeFromTheRecordedCups()
    {
        SignInAsGuest();
        var season = OnServer(s => s.CurrentSeasonId());
        // Three extra server users. Two get cups in the current season, in a known order, and one
        // only in the season before.
        var (leader, runnerUp, former) = OnServer(s => (s.NewUser(1, "Leader"), s.NewUser(1, "RunnerUp"), s.NewUser(1, "Former")));
        // Direct edits to server state take the same lock that OnServer uses for reads.
        lock (State.Sync)
        {
            State.AddCups(leader.Id, season, 5000);
            State.AddCups(runnerUp.Id, season, 4000);
            State.AddCups(former.Id, season - 1, 3000);
        }
        bool loaded = false;
        Facade.SeasonService.LoadDataFromServer(() => loaded = true);
        RunUntil(() => loaded);

        List<RankingVO> current = null, last = null;
        // Both requests are in flight at once. Each callback fills its own list, and the wait
        // needs both.
        Facade.RankingService.CurrentSeasonRankList(list => current = list);
        Facade.RankingService.LastSeasonRankList(list => last = list);
        RunUntil(() => current != null && last != null);

        // Orders must run from 1 to Count with no gaps, e.g. a three-entry list gives 1, 2, 3.
        Assert.Equal(Enumerable.Range(1, current.Count), current.Select(r => r.Order));
        // Trophies must not increase down the list: the list equals its own descending sort.
        Assert.Equal(current.Select(r => r.Trophies).OrderByDescending(t => t), current.Select(r => r.Trophies));
        var names = current.Select(r => r.Nickname).ToList();
        Assert.Contains("Leader", names);
        Assert.True(names.IndexOf("Leader") < names.IndexOf("RunnerUp"));
        // Former has cups only last season, so it must not appear in the current list.
        Assert.DoesNotContain("Former", names);
        // In the last-season list, Former's trophies equal the cups the server recorded for that
        // season.
        Assert.Contains(last, r => r.Nickname == "Former" && r.Trophies == OnServer(s => s.GetCups(season - 1, former.Id).Cup));
    }

    [Fact]
    public void CurrentSeasonAndLastSeasonRewardClaimedOnce()
    {
        var me = SignInAsGuest();
        bool loaded = false;
        Facade.SeasonService.LoadDataFromServer(() => loaded = true);
        RunUntil(() => loaded);
        var season = OnServer(s => s.CurrentSeasonId());
        // The client's current season id must be the server's, and the last season must be the one
        // just before it.
        Assert.Equal(season, Facade.SeasonService.CurrentSeason().id);
        Assert.Equal(season - 1, Facade.SeasonService.LastSeasonId());

        // The last threshold in RatingRuleCups is used as the target cup count for last season.
        var cups = PkConfig.RatingRuleCups[PkConfig.RatingRuleCups.Length - 1];
        // AddCups is given the difference from DefaultCups, so a record that starts at the default
        // ends on exactly cups. For example, a default of 1000 and a target of 3000 adds 2000.
        OnServer(s => s.AddCups(me.id, season - 1, cups - s.DefaultCups()));
        // The level from that cup count picks the coin and cat food rewards by index.
        var level = Facade.TrophyService.LevelByCup(cups);
        var rewards = new List<(string title, int coin, int catFood)>();
        Facade.SeasonService.GetLastSeasonReward((title, coin, catFood) => rewards.Add((title, coin, catFood)));
        // Waits for both the client callback and the server marking the record Awarded, so the
        // second claim below meets a record that is already paid.
        RunUntil(() => rewards.Count == 1 && OnServer(s => s.GetCups(season - 1, me.id).Awarded));
        // Title, coins and cat food must all belong to the same level.
        Assert.Equal((Facade.TrophyService.TitleByCup(cups), PkConfig.RatingRuleCoins[level], PkConfig.RatingRuleCatFoods[level]), rewards[0]);

        // A second claim, given a full second of game time to answer, must add nothing: the reward
        // is paid only once.
        Facade.SeasonService.GetLastSeasonReward((title, coin, catFood) => rewards.Add((title, coin, catFood)));
        UnityEngine.Engine.Run(null, 1f);
        Assert.Single(rewards);
    }

    [Fact]
    public void HotUpdateDownloadsTheNewerConfigFromTheCdn()
    {
        var pkPath = ConfigResourceName.Pk.GetLocalPath();
        ConfigResource<List<ResourceItem>> manifest = null;
        List<CommonConfigDTO> downloaded = null;
        // Waits until the start-up hot update has written both the version manifest and the Pk
        // config to local storage. The assignments inside the condition keep the last values
        // loaded.
        RunUntil(() => (manifest = JsonManager.LoadFromLocalStorage<ConfigResource<List<ResourceItem>>>(ConfigResourceName.ResourcesVersion.GetLocalPath())) != null
            && (downloaded = JsonManager.LoadFromLocalStorage<List<CommonConfigDTO>>(pkPath)) != null);

        var cdnManifest = System.Text.Json.JsonDocument.Parse(File.ReadAllText(Path.Combine(CdnRoot, "configs", "resources_version.json")));
        // The local manifest's version equals the CDN's, which shows that the download completed.
        Assert.Equal(cdnManifest.RootElement.GetProperty("version").GetInt64(), manifest.version);
        string Cost(List<CommonConfigDTO> rows) => rows.Single(r => r.id == "PkEnergyCost").value;
        // The CDN copy of PkEnergyCost is one more than the packaged one, so the downloaded value
        // can only have come from the CDN.
        Assert.Equal(int.Parse(Cost(JsonManager.LoadFromPackage<List<CommonConfigDTO>>(pkPath))) + 1, int.Parse(Cost(downloaded)));

        // at a later start, an item the CDN cannot serve leaves the manifest as it was, so that the next start asks again
        var cdnPath = Path.Combine(CdnRoot, "configs", "resources_version.json");
        // The published text is kept so the finally can put the CDN manifest back for later tests.
        var published = File.ReadAllText(cdnPath);
        var newer = System.Text.Json.Nodes.JsonNode.Parse(published);
        // Bumps the version and lists an item with no file behind it, so the next update must fail
        // on that item.
        newer["version"] = manifest.version + 1;
        newer["data"].AsArray().Add(new System.Text.Json.Nodes.JsonObject { ["name"] = "missing", ["type"] = "configs", ["version"] = manifest.version + 1, ["remotePath"] = "configs/missing.json" });
        File.WriteAllText(cdnPath, newer.ToJsonString());
        var failed = false;
        // The failure is seen only through its log message. The |= keeps the flag true once it has
        // been set.
        UnityEngine.Application.LogCallback onLog = (message, _, _) => failed |= message.StartsWith("download configs/missing.json fail");
        UnityEngine.Application.logMessageReceived += onLog;
        try
        {
            // Execute is called a second time in this process, so its private static run flag is
            // cleared through reflection first.
            typeof(UpdateResourceManager).GetField("run", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, false);
            UpdateResourceManager.Execute();
            RunUntil(() => failed);
        }
        finally
        {
            // Unhooks the log listener and restores the published manifest even if the wait times
            // out.
            UnityEngine.Application.logMessageReceived -= onLog;
            File.WriteAllText(cdnPath, published);
        }
        Assert.Equal(manifest.version, JsonManager.LoadFromLocalStorage<ConfigResource<List<ResourceItem>>>(ConfigResourceName.ResourcesVersion.GetLocalPath()).version);
    }

    [Fact]
    public void PkDuelAgainstAnotherPlayer()
    {
        var pk = Facade.PkModeService;
        // Stays null until the callback runs, so RunUntil can tell "no answer yet" from a false
        // result.
        bool? connected = null;
        Facade.UserInfoService.clearUserInfo();
        Facade.AuthService.SaveToken("never-issued");
        pk.ConnectPkServer(result => connected = result);
        RunUntil(() => connected == false); // the user's info cannot be loaded, so the connect fails

        var me = SignInAsGuest();
        // The PK server does not answer at its address, so the connect fails
        var endPointField = typeof(SocketClient).GetField("remoteEndPoint", BindingFlags.NonPublic | BindingFlags.Static);
        var endPoint = endPointField.GetValue(null);
        // Port 0 makes the OS pick a free loopback port. The private static endpoint is pointed at
        // it, then the listener stops, so nothing answers there.
        var closed = new TcpListener(System.Net.IPAddress.Loopback, 0);
        closed.Start();
        endPointField.SetValue(null, closed.LocalEndpoint);
        closed.Stop();
        // Drops any open connection, so the next connect goes to the changed endpoint.
        SocketClient.Disconnect();
        connected = null;
        pk.ConnectPkServer(result => connected = result);
        // The real endpoint is put back even if the wait times out, because later connects in this
        // test and in other tests use it.
        try { RunUntil(() => connected == false); }
        finally { endPointField.SetValue(null, endPoint); }

        // The using closes the bot's socket when the test ends.
        using var rival = new RoomBot();
        // The rival enters first, so the client finds a player already in the room when it enters.
        rival.Send("s_enter_room", new Proto.s_enter_room { CatId = 202 });
        rival.Expect("c_enter_room");

        PkAllReadyData allReady = null;
        bool started = false, over = false;
        var joined = new List<int>();
        var overs = new List<PkUserOverData>();
        // The handlers are kept in locals so the finally can remove exactly these delegates from
        // the shared static events.
        UnityEngine.Events.UnityAction<PkUserData> onUserIn = d => joined.Add(d.userId);
        UnityEngine.Events.UnityAction<PkAllReadyData> onAllReady = d => allReady = d;
        UnityEngine.Events.UnityAction onStart = () => started = true, onOver = () => over = true;
        UnityEngine.Events.UnityAction<PkUserOverData> onUserOver = overs.Add;
        PkEvent.userIn.AddListener(onUserIn);
        PkEvent.allReady.AddListener(onAllReady);
        PkEvent.gameStart.AddListener(onStart);
        PkEvent.userOver.AddListener(onUserOver);
        PkEvent.gameOver.AddListener(onOver);
        try
        {
            pk.ConnectPkServer(result => connected = result);
            // Waits for both the connect callback and the PK login that follows it.
            RunUntil(() => connected == true && pk.GetIsHasLogin());
            pk.SEnterRoom();
            RunUntil(() => joined.Contains(rival.UserId));
            // The rival is told of the client's entry, with the client's id carried as a uint.
            Assert.Equal((uint)me.id, Proto.c_user_in.Parser.ParseFrom(rival.Expect("c_user_in")).UserId);

            // With both players ready, the server announces all-ready with a song. That song must
            // be one of the server's songs.
            rival.Send("s_user_ready", new Proto.s_user_ready());
            pk.SReady();
            RunUntil(() => allReady != null);
            Assert.Contains(allReady.songId, OnServer(s => s.SongIds()));
            Assert.Equal(4, pk.GetRoomAllUserData().Count); // the client fills the room with its own players

            rival.Send("s_loading_complete", new Proto.s_loading_complete());
            pk.SLoadingComplete();
            RunUntil(() => started);

            // A local score is relayed to the rival, and the rival's score of 80 comes back to the
            // client under the rival's id.
            pk.SLocalUserScoreSync(120);
            var synced = Proto.c_score_sync.Parser.ParseFrom(rival.Expect("c_score_sync"));
            Assert.Equal(((uint)me.id, 120u), (synced.UserId, synced.Score));
            rival.Send("s_score_sync", new Proto.s_score_sync { Score = 80 });
            RunUntil(() => pk.GetScoreByUserId(rival.UserId) == 80);

            // The rival gives up unfinished, then the client finishes. This makes the client first
            // and the rival second.
            rival.Send("s_user_over", new Proto.s_user_over { Finish = false });
            RunUntil(() => overs.Any(o => o.userId == rival.UserId));
            pk.SGameOver(true);
            RunUntil(() => over);

            var mine = overs.First(o => o.userId == me.id);
            Assert.Equal((1, true), (mine.ranking, mine.isFinished));
            Assert.Equal(2, overs.First(o => o.userId == rival.UserId).ranking);
            Assert.Equal(me.id, pk.GetPkGameOverRankingData()[0].userId);
            // The winner's settlement equals the first win reward. The server has added exactly
            // that amount to the default cups for this season.
            Assert.Equal(PkConfig.WinCupRewards[0], pk.GetSettlementData().cup);
            var season = OnServer(s => s.CurrentSeasonId());
            Assert.Equal(OnServer(s => s.DefaultCups()) + PkConfig.WinCupRewards[0], OnServer(s => s.GetCups(season, me.id).Cup));

            // Late messages: a score after the game is over does not start it again; a user-over after the room is left pays nothing.
            PkEvent.waitingGameStartOverTime.AddListener(onStart);
            // started is reset, and onStart now also listens for the waiting-start timeout, so a
            // late score that starts the game or arms that timeout would set it.
            started = false;
            ProtocolEvent.cScoreSync.Invoke(new c_score_sync { UserId = (uint)rival.UserId, Score = 90 });
            Assert.False(started);
            pk.SExitRoom();
            // Coins are read after leaving the room, so any payment from the late user-over would
            // show as a difference.
            int coins = Facade.UserService.Get().coin;
            ProtocolEvent.cUserOver.Invoke(new c_user_over { UserId = (uint)me.id, Ranking = 1, Finish = true });
            Assert.Equal(coins, Facade.UserService.Get().coin);
        }
        finally
        {
            // Every listener is removed, the room is left and the connection closed, because
            // PkEvent and the PK service are static and shared with the tests that follow.
            PkEvent.userIn.RemoveListener(onUserIn);
            PkEvent.allReady.RemoveListener(onAllReady);
            PkEvent.waitingGameStartOverTime.RemoveListener(onStart);
            PkEvent.gameStart.RemoveListener(onStart);
            PkEvent.userOver.RemoveListener(onUserOver);
            PkEvent.gameOver.RemoveListener(onOver);
            pk.SExitRoom();
            pk.DisConnectPkServer();
        }
    }

    [Fact]
    public void PkGameOverPageShowsARoomOfFewerThanFour()
    {
        SignInAsGuest();
        var errors = new List<string>();
        // Collects logged exceptions, so an exception thrown inside the page's handlers fails the
        // test through Assert.Empty.
        UnityEngine.Application.LogCallback onLog = (msg, stack, type) => { if (type == UnityEngine.LogType.Exception) errors.Add(msg); };
        bool entered = false, allReady = false, started = false, over = false;
        UnityEngine.Events.UnityAction onEnter = () => entered = true, onStart = () => started = true, onOver = () => over = true;
        UnityEngine.Events.UnityAction<PkAllReadyData> onAllReady = _ => allReady = true;
        PkEvent.enterRoom.AddListener(onEnter);
        PkEvent.allReady.AddListener(onAllReady);
        PkEvent.gameStart.AddListener(onStart);
        PkEvent.gameOver.AddListener(onOver);
        UnityEngine.Application.logMessageReceived += onLog;
        var pk = Facade.PkModeService;
        EvroVan.UI.Game.PkGameOverPage page = null;
        try
        {
            pk.ConnectPkServer(_ => { });
            RunUntil(() => pk.GetIsHasLogin());
            pk.SEnterRoom(); // alone in the room: the client fills it with three players of its own
            RunUntil(() => entered);
            pk.SReady();
            RunUntil(() => allReady);
            pk.SLoadingComplete();
            RunUntil(() => started);
            pk.SGameOver(true);
            RunUntil(() => over);
            // The last entry of the game-over ranking is one of the client's own filler players.
            var (me, rival) = (pk.GetMyPkUserData(), pk.GetPkGameOverRankingData().Last());
            (rival.isAlive, rival.score) = (true, 1); // one filler still plays, ahead of the player

            page = (EvroVan.UI.Game.PkGameOverPage)WindowManager.Show("PkGameOverPage", 0.5f); // as PkGameUI does
            // One step lets the page's Start run before the page is read.
            UnityEngine.Engine.Step();
            Assert.Empty(errors);
            Assert.Equal("+" + pk.GetSettlementData().cup, page.getCupNumText.text);
            // Reads the text of the named child in the i-th ranking row.
            string Row(int i, string text) => page.rankingItem[i].transform.Find(text).GetComponent<UnityEngine.UI.Text>().text;
            // The four rows show the ranking's nicknames in order.
            Assert.Equal(pk.GetPkGameOverRankingData().Select(u => u.nickname), Enumerable.Range(0, 4).Select(i => Row(i, "NameText")));
            // the player's synced score passes the rival's, then syncs again: it lands in the player's new row
            PkEvent.scoreSync.Invoke(new PkScoreSyncData { userId = me.userId, score = 5 });
            // The first sync moves the player above the filler. The second checks that the update
            // finds the player's new row and not the row it left.
            PkEvent.scoreSync.Invoke(new PkScoreSyncData { userId = me.userId, score = 6 });
            // Row 0 is now the player with 6, and row 1 is the filler still on 1.
            Assert.Equal((me.nickname, "6", "1"), (Row(0, "NameText"), Row(0, "ScoreText"), Row(1, "ScoreText")));
        }
        finally
        {
            UnityEngine.Application.logMessageReceived -= onLog;
            PkEvent.enterRoom.RemoveListener(onEnter);
            PkEvent.allReady.RemoveListener(onAllReady);
            PkEvent.gameStart.RemoveListener(onStart);
            PkEvent.gameOver.RemoveListener(onOver);
            // Unity's truth test on objects skips a page that was never shown or is already
            // destroyed.
            if (page) page.Remove();
            pk.SExitRoom();
            pk.DisConnectPkServer();
        }
    }

    /// <summary>Another player in the PK room, speaking the room protocol straight to the server.</summary>
    sealed class RoomBot : IDisposable
    {
        readonly TcpClient client;
        readonly NetworkStream stream;
        /// <summary>
        /// Filled by the reader thread and drained by Expect, which can block on it for up to 10 s
        /// per message.
        /// </summary>
        readonly BlockingCollection<(string name, byte[] body)> received = new BlockingCollection<(string, byte[])>();
        public int UserId { get; }

        public RoomBot()
        {
            // A second server user and a token issued for it, both made under the state lock.
            var (user, token) = OnServer(s => { var u = s.NewUser(2, "Rival"); return (u, s.IssueToken(u)); });
            UserId = user.Id;
            client = new TcpClient("127.0.0.1", SocketPort);
            stream = client.GetStream();
            // The reader is a background thread, so it does not keep the process alive. It starts
            // before the login, so the c_login reply is queued for Expect.
            new System.Threading.Thread(Read) { IsBackground = true }.Start();
            Send("s_login", new Proto.s_login { UserId = (uint)UserId, Token = token });
            Expect("c_login");
        }

        /// <summary>
        /// A frame is a 4-byte big-endian length followed by the payload: the UTF-8 name, '|', then
        /// the protobuf body. For example, s_user_ready with an empty body gives a 13-byte payload
        /// and the header 00 00 00 0D.
        /// </summary>
        public void Send(string name, IMessage message)
        {
            var payload = Encoding.UTF8.GetBytes(name + "|").Concat(message.ToByteArray()).ToArray();
            var length = BitConverter.GetBytes(payload.Length);
            // BitConverter gives little-endian bytes on common machines, and the reverse turns
            // them into the big-endian length the frame carries.
            Array.Reverse(length);
            stream.Write(length.Concat(payload).ToArray());
        }

        /// <summary>The body of the next message of that name (others are skipped).</summary>
        public byte[] Expect(string name)
        {
            // Messages of any other name are taken and dropped for good, so a later Expect cannot
            // find one skipped here. The 10 s limit applies to each message taken.
            while (received.TryTake(out var message, TimeSpan.FromSeconds(10)))
                if (message.name == name)
                    return message.body;
            throw new TimeoutException("no " + name);
        }

        void Read()
        {
            // Any failure, including the socket closing in Dispose or a frame with no '|', ends
            // the loop quietly through the catch. Expect then times out.
            try
            {
                var header = new byte[4];
                while (true)
                {
                    stream.ReadExactly(header);
                    // Undoes the sender's byte order before reading the length.
                    Array.Reverse(header);
                    var frame = new byte[BitConverter.ToInt32(header)];
                    stream.ReadExactly(frame);
                    // Only the first '|' splits the frame, so the body may itself contain that
                    // byte.
                    var split = Array.IndexOf(frame, (byte)'|');
                    received.Add((Encoding.UTF8.GetString(frame, 0, split), frame.Skip(split + 1).ToArray()));
                }
            }
            catch (Exception) { }
        }

        public void Dispose()
        {
            // Closing the socket makes the reader's blocked read fail, which ends its thread.
            client.Close();
        }
    }

    [Fact]
    public void AHotUpdatedConfigIsUsedAtTheNextStart()
    {
        List<CommonConfigDTO> downloaded = null;
        // Waits until the hot update has saved both the manifest and the Pk config, keeping the
        // downloaded rows.
        RunUntil(() => JsonManager.LoadFromLocalStorage<ConfigResource<List<ResourceItem>>>(ConfigResourceName.ResourcesVersion.GetLocalPath()) != null
            && (downloaded = JsonManager.LoadFromLocalStorage<List<CommonConfigDTO>>(ConfigResourceName.Pk.GetLocalPath())) != null);

        // Starts the engine again on the same persistent data, so the new GameManager sees the
        // saved files.
        UnityEngine.Engine.Reset(UnityEngine.Application.persistentDataPath); // the next start, over the same saved data
        // inited is static. Clearing it lets the wait below see the new GameManager finish its
        // start-up.
        GameManager.inited = false;
        new UnityEngine.GameObject("GameManager").AddComponent<GameManager>();
        RunUntil(() => GameManager.inited);
        // PkEnergyCost after the new start must be the downloaded value, not the packaged one.
        Assert.Equal(downloaded.Single(r => r.id == "PkEnergyCost").value, PkConfig.PkEnergyCost.ToString());
    }

    [Fact]
    public void PkPlayersJoiningASecondApartShareARoom()
    {
        var me = SignInAsGuest();
        using var rival = new RoomBot();
        var pk = Facade.PkModeService;
        try
        {
            pk.ConnectPkServer(_ => { });
            RunUntil(() => pk.GetIsHasLogin());
            pk.SEnterRoom();
            pk.SReady(); // as PkRoomPage does as soon as it opens
            // A full second of game time passes between the client's ready and the rival's entry.
            UnityEngine.Engine.Run(null, 1f);
            rival.Send("s_enter_room", new Proto.s_enter_room { CatId = 202 });
            rival.Send("s_user_ready", new Proto.s_user_ready());
            RunUntil(() => pk.GetRoomAllUserData().Count == 4); // c_all_ready fills the room with the client's own players
            Assert.Contains(pk.GetRoomAllUserData(), d => d.userId == rival.UserId);
            // The rival was still told of the client's entry, which shows that both joined one
            // room.
            Assert.Equal((uint)me.id, Proto.c_user_in.Parser.ParseFrom(rival.Expect("c_user_in")).UserId);

            // Losing marks the client's own player as no longer alive.
            pk.SGameOver(false);
            RunUntil(() => !pk.GetMyPkUserData().isAlive);
        }
        finally
        {
            pk.SExitRoom();
            pk.DisConnectPkServer();
        }
    }

    [Fact]
    public void PkPlayerWhoLeavesAfterAFinisherRanksSecond()
    {
        SignInAsGuest();
        using var rival = new RoomBot();
        // The rival enters and readies before the client connects, so the room starts as soon as
        // the client is ready.
        rival.Send("s_enter_room", new Proto.s_enter_room { CatId = 202 });
        rival.Send("s_user_ready", new Proto.s_user_ready());
        var overs = new List<PkUserOverData>();
        UnityEngine.Events.UnityAction<PkUserOverData> onUserOver = overs.Add;
        PkEvent.userOver.AddListener(onUserOver);
        var pk = Facade.PkModeService;
        try
        {
            pk.ConnectPkServer(_ => { });
            RunUntil(() => pk.GetIsHasLogin());
            pk.SEnterRoom();
            pk.SReady();
            // Blocks until all-ready, so the client's game over is sent inside a started room.
            rival.Expect("c_all_ready");
            pk.SGameOver(true);
            rival.Expect("c_user_over");
            // The rival leaves after the client has finished, and the server counts the leave as a
            // user-over.
            rival.Send("s_exit_room", new Proto.s_exit_room());
            RunUntil(() => overs.Any(o => o.userId == rival.UserId));

            // Ranks arrive in order: the finisher is first and the leaver second.
            Assert.Equal(new[] { 1, 2 }, overs.Select(o => o.ranking));
            // The leaver still earns the second-place cup reward on top of the default.
            Assert.Equal(OnServer(s => s.DefaultCups()) + PkConfig.WinCupRewards[1], OnServer(s => s.GetCups(s.CurrentSeasonId(), rival.UserId).Cup));
        }
        finally
        {
            PkEvent.userOver.RemoveListener(onUserOver);
            pk.SExitRoom();
            pk.DisConnectPkServer();
        }
    }
}
