// The play jobs (tutorial, play, revive, pause, game over, appreciate) and Home, through the game's own classes.
// Scenes are not written, so each test does the scene's part: when the game loads "SingleGame" or "Home" it
// builds that scene's root object from a view below (the stand-in's view format) and a camera tagged MainCamera.
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Elvinex.UI.PageSwitcher;
using EvroVan.AdSDK;
using EvroVan.Enumeration.Resource;
using EvroVan.Manager.Resource;
using EvroVan.Model.Resource;
using EvroVan.Game;
using EvroVan.Manager;
using EvroVan.UI.Cat;
using EvroVan.UI.Game;
using EvroVan.UI.Game.GameOverAdReward;
using EvroVan.UI.Game.GameOverLuckyTime;
using EvroVan.UI.Home;
using EvroVan.UI.Home.Windows;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static EvroVan.Common.Constant;
using Object = UnityEngine.Object;

/// <summary>
/// Has no fixture: each test that opens screens makes a Scenes, which boots the game and builds
/// scene roots for that test.
/// </summary>
public class PlayJobsTests
{
    // #R(path,n)#: n references path0..path{n-1}; #N(types,n,active)#: n nodes named 0..n-1 carrying the types (";" between).
    static string Expand(string view) => Regex.Replace(view, @"#(R|N)\((.*?),(\d),?(\w*)\)#", m => string.Join(",", Enumerable.Range(0, int.Parse(m.Groups[3].Value)).Select(i =>
        m.Groups[1].Value == "R" ? $"{{\"$ref\":\"{m.Groups[2].Value}{i}\"}}"
        : $"{{\"name\":\"{i}\",\"active\":{m.Groups[4].Value},\"components\":[{string.Join(",", m.Groups[2].Value.Split(';').Select(t => $"\"{t.Replace('@', ',')}\""))}]}}")));

    /// <summary>
    /// Templates is inactive, so its KeyNode template is not found by FindObjectsOfType and is
    /// never counted as a tile.
    /// </summary>
    static readonly string SingleGameView = Expand("""
    {"components":[{"type":"EvroVan.UI.Game.GameUI","fields":{"game":{"$ref":"Game"},"stars":[#R(Stars/,5)#],
      "timeCounterPrefab":{"$ref":"Templates/TimeCounter"},"giftBoxPrefab":{"$ref":"Templates/GiftBox"},
      "appreciateMode":{"$ref":"AppreciateBar"},"firstTimeTeachPage":{"$ref":"FirstTimeTeach"}}}],
     "children":[
      {"name":"Game","components":[{"type":"EvroVan.Game.Game","fields":{"KeyNodePrefab":{"$ref":"Templates/KeyNode"},
        "GiftBoxPrefab":{"$ref":"Templates/GiftBox"},"CatHands":[#R(Game/Hands/,4)#],"LongHitGlowFxs":[#R(Game/Glows/,4)#]}}],
       "children":[{"name":"Hands","children":[#N(DragonBones.UnityArmatureComponent@ DragonBones,4,true)#]},
                   {"name":"Glows","children":[#N(UnityEngine.ParticleSystem,4,true)#]}]},
      {"name":"Stars","children":[#N(UnityEngine.UI.Image,5,false)#]},
      {"name":"AppreciateBar","active":false,"components":["EvroVan.UI.Game.AppreciateBar"]},
      {"name":"FirstTimeTeach","active":false,"components":[{"type":"FirstTimeTeachGameUi","fields":{"hitLineOnUi":{"$ref":"FirstTimeTeach/HitLine"}}}],
       "children":[{"name":"HitLine","components":["UnityEngine.UI.Image"]}]},
      {"name":"Templates","active":false,"children":[{"name":"TimeCounter","components":["EvroVan.UI.Game.TimeCounter"]},
        {"name":"GiftBox","components":["EvroVan.Game.GiftBox"]},{"name":"KeyNode","components":["EvroVan.Game.KeyNode"]}]}]}
    """);

    /// <summary>
    /// Four tab nodes, each with a Button and a ToggleButton. The Home test reads the interactable
    /// state of tabs 2 and 3.
    /// </summary>
    static readonly string HomeView = Expand("""
    {"children":[
      {"name":"Tabs","components":[{"type":"Elvinex.UI.PageSwitcher.TabBar","fields":{"buttons":[#R(Tabs/,4)#]}}],
       "children":[#N(UnityEngine.UI.Button;Elvinex.UI.PageSwitcher.ToggleButton,4,true)#]},
      {"name":"Pages","components":[{"type":"Elvinex.UI.PageSwitcher.PageSwitcher","fields":{"tabBar":{"$ref":"Tabs"},"pagesTemplete":[{"$ref":"Templates/HomePage"}]}}]},
      {"name":"Home","components":[{"type":"EvroVan.UI.Home.Home","fields":{"pageSwitcher":{"$ref":"Pages"},"tabBar":{"$ref":"Tabs"}}}]},
      {"name":"Templates","active":false,"children":[{"name":"HomePage","components":["EvroVan.UI.Home.HomePage"]}]}]}
    """);

    /// <summary>
    /// Built by hand in one test only, since Build answers just the SingleGame and Home loads.
    /// </summary>
    static readonly string PkGameView = Expand("""
    {"components":[{"type":"EvroVan.Game.PkGame","fields":{"CatHands":[#R(Hands/,4)#]}}],
     "children":[{"name":"Hands","children":[#N(DragonBones.UnityArmatureComponent@ DragonBones,4,true)#]}]}
    """);

    /// <summary>
    /// Written once per process and shared by every later Scenes. It stays null until the first
    /// Scenes is made.
    /// </summary>
    static AssetBundle sceneRoots;

    /// <summary>Boots the game and builds the scene roots while a test runs; at the end leaves no screen behind.</summary>
    sealed class Scenes : IDisposable
    {
        public Scenes()
        {
            GameServerFixture.BootGame();
            if (sceneRoots == null)
            {
                // The process id in the folder name keeps concurrent runs from sharing files. The
                // folder is deleted at process exit.
                var folder = Path.Combine(Path.GetTempPath(), "playjobs-scenes-" + Environment.ProcessId);
                Directory.CreateDirectory(folder);
                File.WriteAllText(Path.Combine(folder, "SingleGame.json"), SingleGameView);
                File.WriteAllText(Path.Combine(folder, "Home.json"), HomeView);
                File.WriteAllText(Path.Combine(folder, "PkGame.json"), PkGameView);
                // Loads the folder as a bundle. LoadAsset below asks for each view by its scene
                // name.
                sceneRoots = AssetBundle.LoadFromFile(folder);
                AppDomain.CurrentDomain.ProcessExit += (_, _) => Directory.Delete(folder, true);
            }
            // Waits out any scene load left by an earlier test before Build is hooked.
            Until(() => !WindowManager.instance.isSceneLoading, 10);
            SceneManager.sceneLoaded += Build;
            // Tops life up with the difference, e.g. life 3 of a maximum of 5 adds 2, so each test
            // starts with full energy.
            Facade.UserService.IncreaseLife(GameConfig.MaxEnergy - Facade.UserService.Get().life);
        }

        /// <summary>
        /// Other scenes are skipped. A camera tagged MainCamera is made first so Camera.main finds
        /// it, and the clone is renamed to drop Unity's "(Clone)" suffix.
        /// </summary>
        static void Build(Scene scene, LoadSceneMode mode)
        {
            if (scene.name != "SingleGame" && scene.name != "Home")
                return;
            var camera = new GameObject("Main Camera") { tag = "MainCamera" };
            camera.AddComponent<Camera>();
            Object.Instantiate(sceneRoots.LoadAsset<GameObject>(scene.name)).name = scene.name;
        }

        /// <summary>
        /// Unhooks Build first so the Init load builds nothing. It then waits for loads, clears
        /// windows, loads Init and steps twice so the old scene's objects are gone before the next
        /// test.
        /// </summary>
        public void Dispose()
        {
            SceneManager.sceneLoaded -= Build;
            Engine.Run(() => !WindowManager.instance.isSceneLoading, 10, false);
            WindowManager.ClearAllWindows(false);
            SceneManager.LoadScene("Init");
            Engine.Step();
            Engine.Step();
        }
    }

    // Screens run in virtual time here, unless a test waits for the network or an ad.
    static void Until(Func<bool> done, float seconds = 30, bool realTime = false) => GameServerFixture.RunUntil(done, seconds, realTime);

    /// <summary>
    /// Returns the first live T once one exists. Until times out if none appears.
    /// </summary>
    static T Wait<T>(float seconds = 30, bool realTime = false) where T : Object
    {
        Until(() => Object.FindObjectOfType<T>(), seconds, realTime);
        Engine.Step(); // its Start has run, as before any touch
        return Object.FindObjectOfType<T>();
    }

    /// <summary>
    /// Finds only active tiles, so the inactive template is never included.
    /// </summary>
    static KeyNode[] Tiles() => Object.FindObjectsOfType<KeyNode>();

    /// <summary>The player's finger on every tile in play.</summary>
    static void TapAll()
    {
        // Only a press is sent, with no event system, so a long tile is pressed but never released
        // here.
        foreach (var tile in Tiles())
            tile.OnPointerDown(new PointerEventData(null));
    }

    /// <summary>Home's play path: the song's prepare window, its play button, the countdown, then tiles fall.</summary>
    static GameUI StartSong(int songId)
    {
        WindowManager.PlaySingleGame(songId);
        var prepare = Wait<PreparePlayUI>();
        Assert.Equal(Facade.SongService.GetSongVoBySongId(songId).showName, prepare.songName.text);
        var life = Facade.UserService.Get().life;
        prepare.playButton.onClick.Invoke();
        // The play click takes exactly PlaySongEnergyCost from life.
        Assert.Equal(life - GameConfig.PlaySongEnergyCost, Facade.UserService.Get().life);
        Until(() => Tiles().Length > 0);
        return Object.FindObjectOfType<GameUI>();
    }

    /// <summary>Taps until the condition holds, then lets the next tile fall past the line.</summary>
    static ReviveUI PlayThenMiss(Func<bool> playedEnough)
    {
        // Taps every tile on each step until the condition holds. After that it stops tapping, so
        // the next tile is missed and the revive window opens.
        Until(() => { TapAll(); return playedEnough(); }, 60);
        return Wait<ReviveUI>(10);
    }

    [Fact]
    public void FirstRunTutorialTeachesATapAndAHoldThenPlaysSong10002()
    {
        using var scenes = new Scenes();
        var coins = Facade.UserService.Get().coin;
        WindowManager.PlayFirstGame();
        var page = Wait<FirstTimeGamePage>();
        Assert.Equal(Facade.SongService.GetSongVoBySongId(10002).showName, page.songNameText.text);
        var gameUi = Object.FindObjectOfType<GameUI>();
        // The first game hides the back button.
        Assert.False(gameUi.backButton.gameObject.activeSelf);

        page.playBtn.onClick.Invoke();
        var teach = gameUi.firstTimeTeachPage.GetComponent<FirstTimeTeachGameUi>();
        Assert.True(teach.gameObject.activeSelf);
        Assert.Equal(Facade.LanguageService.GetBaseShowName("ClickOnTheLine"), teach.teachContentText.text);
        // The lesson sends one single tile, then one long start. Each tap moves the lesson text
        // on.
        Until(() => Tiles().Length == 1);
        Assert.Equal(KeyType.Single, Tiles()[0].keyType);
        TapAll();
        Assert.Equal(Facade.LanguageService.GetBaseShowName("ClickTheLongKeyNode"), teach.teachContentText.text);
        Until(() => Tiles().Length == 1 && Tiles()[0].keyType == KeyType.LongStart);
        TapAll();
        Until(() => teach.teachContentText.text == Facade.LanguageService.GetBaseShowName("WellDoneAndStartNow"), 5);

        // the lesson fades, the countdown runs and the song plays; the first miss ends the first game
        Until(() => !teach.gameObject.activeSelf, 10);
        // After the lesson the song starts over from section 0, key 0.
        Until(() => Tiles().Any(t => t.sectionIndex == 0 && t.keyStartIndex == 0), 10);
        // Nothing is tapped now, so the first miss goes straight to FirstTimeGameOverPage with no
        // revive offered.
        var over = Wait<FirstTimeGameOverPage>(20);
        Assert.Null(Object.FindObjectOfType<ReviveUI>());
        Assert.Equal(10002, Facade.UserSongRecordService.GetBySongId(10002).songId);
        // The text shows the coins earned, e.g. 120 before and 150 after shows "+ 30".
        Assert.Equal("+ " + (Facade.UserService.Get().coin - coins), over.coinText.text);
        over.backBtn.onClick.Invoke();
        Wait<Home>(10);
        // A destroyed Unity object tests false, so this waits for the game-over page to be
        // destroyed.
        Until(() => !over, 5);
    }

    [Fact]
    public void TheTutorialsBackgroundSongLoopsTillStoppedAndARestartPlaysItOnce()
    {
        GameServerFixture.BootGame();
        var songs = SongManager.Instance;
        songs.StopBackgroundSong(10002); // a tutorial page that an earlier test closed unplayed leaves it looping
        var notes = 0;
        // Each audio bundle load is counted as a note played.
        Application.LogCallback onLog = (message, _, _) => { if (message.StartsWith("Load bundlePath=audios/")) notes++; };
        Application.logMessageReceived += onLog;
        try
        {
            songs.PlayBackgroundSong(10002); // as the tutorial's first page does, till its play button
            // Counts the notes of the first two seconds, runs past the chart's end, then checks
            // that notes load again, which shows the song looping.
            Engine.Run(null, 2, false);
            var firstTwoSeconds = notes;
            Engine.Run(null, 14, false); // Ode to Joy's chart lasts 14.4 s
            notes = 0;
            Engine.Run(null, 2, false);
            Assert.True(notes > 0, "the song did not start again");

            notes = 0;
            // Stopping and playing again starts from the top: the first two seconds load as many
            // notes as before.
            songs.StopBackgroundSong(10002);
            songs.PlayBackgroundSong(10002);
            Engine.Run(null, 2, false);
            Assert.Equal(firstTwoSeconds, notes);
            songs.StopBackgroundSong(10002);
            // After the stop, no further notes load.
            notes = 0;
            Engine.Run(null, 1, false);
            Assert.Equal(0, notes);
        }
        finally
        {
            Application.logMessageReceived -= onLog;
            // Stopped in finally so the song does not keep looping into later tests.
            songs.StopBackgroundSong(10002);
        }
    }

    [Fact]
    public void PlayingASongCostsLifeAndScoresTheChartsTilesTillAMiss()
    {
        using var scenes = new Scenes();
        var chart = Facade.SongService.GetSongPlayDataBySongId(10001);
        int touched = 0, bad = 0;
        // Each touched tile must match the chart. Its type equals the key at its start, and a long
        // tile spans the run of LongTail keys after it. For example, keys [LongStart, LongTail,
        // LongTail, Single] at start 0 give a run of 2, so keyCount must be 3.
        UnityEngine.Events.UnityAction<KeyNode> onTouch = node =>
        {
            touched++;
            var keys = chart.sections[node.sectionIndex].keys;
            var run = keys.Skip(node.keyStartIndex + 1).TakeWhile(k => k == (int)KeyType.LongTail).Count();
            if ((int)node.keyType != keys[node.keyStartIndex] || node.keyCount != (node.keyType == KeyType.LongStart ? run + 1 : 1))
                bad++;
        };
        KeyNodeEvent.onKeyTouch.AddListener(onTouch);
        try
        {
            var gameUi = StartSong(10001);
            var revive = PlayThenMiss(() => gameUi.stars[0].gameObject.activeSelf); // a third of the keys played
            // One short of a third is allowed, e.g. 90 keys needs at least 29 touches.
            Assert.True(touched >= chart.getTotalKeyCount() / 3 - 1 && bad == 0, $"{touched} tiles touched, {bad} unlike the chart");
            Assert.True(int.Parse(gameUi.scoreText.text) > 0);
            Assert.False(gameUi.stars[1].gameObject.activeSelf);
            Assert.True(revive.reviveButton.gameObject.activeSelf);
        }
        finally
        {
            KeyNodeEvent.onKeyTouch.RemoveListener(onTouch);
        }
    }

    [Fact]
    public void TheCatComesInAndCallsBackEveryTimeItIsAsked()
    {
        using var scenes = new Scenes();
        WindowManager.PlaySingleGame(10001);
        Wait<PreparePlayUI>().playButton.onClick.Invoke();
        Until(() => Object.FindObjectOfType<TimeCounter>(), 2); // the countdown has brought the cat in once
        var game = Object.FindObjectOfType<GameUI>().game;
        // Built from the PkGame view by hand, since no scene load makes it.
        var pkGame = Object.Instantiate(sceneRoots.LoadAsset<GameObject>("PkGame")).GetComponent<PkGame>();
        // One step lets PkGame's Start run.
        Engine.Step();
        var calls = 0;
        // One request on the single game and two in a row on PkGame must bring three callbacks
        // within a second.
        game.CatTransIn(() => calls++);
        pkGame.CatTransIn(() => calls++);
        pkGame.CatTransIn(() => calls++);
        Engine.Run(null, 1, false);
        Assert.Equal(3, calls);
    }

    [Fact]
    public void ReviveWatchesAnAdAndTheSongGoesOnFromTheMissedTile()
    {
        using var scenes = new Scenes();
        StartSong(10001);
        KeyNode missed = null;
        // The ??= keeps only the first miss.
        UnityEngine.Events.UnityAction<KeyNode> onMiss = node => missed ??= node;
        KeyNodeEvent.OnKeyMiss.AddListener(onMiss);
        ReviveUI revive;
        try
        {
            revive = PlayThenMiss(() => Tiles().Any(t => t.keyStartIndex >= 5));
        }
        finally
        {
            KeyNodeEvent.OnKeyMiss.RemoveListener(onMiss);
        }
        var (section, key) = (missed.sectionIndex, missed.keyStartIndex);

        revive.reviveButton.onClick.Invoke();
        // The revive goes through an ad, so its window is waited for in real time.
        var resume = Wait<ResumePlayUI>(10, realTime: true);
        // No tiles remain while the resume window is up.
        Assert.Empty(Tiles());
        resume.playButton.onClick.Invoke();
        Until(() => Tiles().Length > 0, 6);
        // Play resumes at the missed tile: every tile is from its section and none is earlier.
        Assert.True(Tiles().All(t => t.sectionIndex == section) && Tiles().Min(t => t.keyStartIndex) == key);
        Assert.Null(Object.FindObjectOfType<ReviveUI>());

        // GameConfig.ReviveCount revives a song; the miss after the last one ends the game
        for (var revives = 1; revives < GameConfig.ReviveCount; revives++)
        {
            Wait<ReviveUI>(10).reviveButton.onClick.Invoke();
            Wait<ResumePlayUI>(10, realTime: true).playButton.onClick.Invoke();
            Until(() => Tiles().Length > 0, 6);
        }
        // A count of 0, as in the settle-ad test, means no lucky-time window comes before
        // GameOverUI.
        Facade.UserService.Get().luckyAdShowCount = 0;
        Until(() => Object.FindObjectOfType<GameOverUI>(), 15, true);
        Assert.Null(Object.FindObjectOfType<ReviveUI>());
    }

    [Fact]
    public void PauseShowsTheContinueWindowAndPlayContinuesAfterTheCountdown()
    {
        using var scenes = new Scenes();
        StartSong(10001);
        Until(() => { TapAll(); return Tiles().Any(t => t.keyStartIndex >= 4); }, 20);
        // Simulates the app being sent to the background.
        Engine.ApplicationPause(true);
        var resume = Wait<ResumePlayUI>(2);
        Assert.Empty(Tiles());
        resume.playButton.onClick.Invoke();
        Until(() => Tiles().Length == 1, 2);
        var preview = Tiles()[0];
        // The preview tile holds still for a second of countdown, then starts to fall.
        var y = preview.transform.position.y;
        Engine.Run(null, 1, false);
        Assert.Equal(y, preview.transform.position.y);
        Until(() => preview.transform.position.y < y, 4);
        Until(() => Tiles().Any(t => t != preview), 2);
        var next = Tiles().First(t => t != preview);
        // section*100+key orders tiles when sections have under 100 keys, e.g. section 1 key 3
        // gives 103, after section 0 key 99 at 99.
        Assert.True(next.sectionIndex * 100 + next.keyStartIndex > preview.sectionIndex * 100 + preview.keyStartIndex);
    }

    /// <summary>Plays until a star is won (and a gift box caught when asked), misses, skips the revive.</summary>
    static GameUI PlayToGameOver(bool catchGift, int luckyAdShowCount)
    {
        var gifts = 0;
        UnityEngine.Events.UnityAction<GiftBox> onGift = _ => gifts++;
        GameEvent.OnGetGiftBox.AddListener(onGift);
        try
        {
            var gameUi = StartSong(10001);
            // The revive is declined.
            PlayThenMiss(() => catchGift ? gifts > 0 : gameUi.stars[0].gameObject.activeSelf).noButton.onClick.Invoke();
            Facade.UserService.Get().luckyAdShowCount = luckyAdShowCount; // the game overs before this one
            return gameUi;
        }
        finally
        {
            GameEvent.OnGetGiftBox.RemoveListener(onGift);
        }
    }

    [Fact]
    public void GameOverLogsThePlayPaysStarCoinsGiftBoxesAndLuckyTimeThenGoesBack()
    {
        using var scenes = new Scenes();
        var user = Facade.UserService.Get();
        var (coins, catFood) = (user.coin, user.catFood);
        // One below GameOverLuckyAdCount, so this game over brings lucky time.
        var gameUi = PlayToGameOver(true, GameConfig.GameOverLuckyAdCount - 1);

        var box = Wait<GameOverAdRewardUI>(10, realTime: true);
        // Cat food is already paid: GiftRewardGetCatFoodNum for each box the reward window counts.
        Assert.Equal(catFood + box.giftBoxCount * GameConfig.GiftRewardGetCatFoodNum, user.catFood);
        box.boxBtn.onClick.Invoke();
        Until(() => box.RewardParent.GetComponentInChildren<GameOverAdRewardItem>(), 5);
        // Press clicks the window's child button of that name.
        GameServerFixture.Press(box, "CloseBtn");

        var lucky = Wait<LuckyTimeUI>(5);
        GameServerFixture.Press(lucky, "SeeAdToOpenBtn");
        var over = Wait<GameOverUI>(15, realTime: true);
        // Stars index the reward table from 0, e.g. one star reads index 0.
        var starCoins = GameConfig.GameOverStarReward[over.totalStarNum - 1];
        Assert.Equal("+ " + (starCoins + GameConfig.GameOverLuckyAdReward), over.coinText.text);
        // The coins gained are the star reward plus the lucky-time ad reward.
        Assert.Equal(coins + starCoins + GameConfig.GameOverLuckyAdReward, user.coin);
        // Lucky time resets the count.
        Assert.Equal(0, user.luckyAdShowCount);
        Assert.Equal(int.Parse(gameUi.scoreText.text), Facade.UserSongRecordService.GetBySongId(10001).score);
        Assert.False(over.videoButton.gameObject.activeSelf); // lucky time has paid this game's ad

        over.backBtn.onClick.Invoke();
        Wait<Home>(10);
        Until(() => !over, 5);
    }

    [Fact]
    public void SettleAdPaysWhenNoLuckyTimeCameAndReplayPreparesTheSongAgain()
    {
        using var scenes = new Scenes();
        PlayToGameOver(false, 0);
        var over = Wait<GameOverUI>(15, realTime: true);
        Assert.Null(Object.FindObjectOfType<LuckyTimeUI>());
        Assert.True(over.videoButton.gameObject.activeSelf);
        var coins = Facade.UserService.Get().coin;
        var paid = over.coinText.text;

        over.videoButton.onClick.Invoke();
        // The ad runs in real time, and it is done once both its button and its loading button are
        // hidden.
        Until(() => !over.videoButton.gameObject.activeSelf && !over.videoLoadingBtn.gameObject.activeSelf, 10, true);
        Assert.Equal(coins + GameConfig.GameOverCenterAdReward, Facade.UserService.Get().coin);
        // Substring(2) drops the "+ " prefix, e.g. "+ 40" becomes 40. The shown total grows by the
        // center ad reward.
        Assert.Equal("+ " + (int.Parse(paid.Substring(2)) + GameConfig.GameOverCenterAdReward), over.coinText.text);

        over.replayBtn.onClick.Invoke();
        Assert.Equal(Facade.SongService.GetSongVoBySongId(10001).showName, Wait<PreparePlayUI>(10).songName.text);
    }

    [Fact]
    public void AppreciateModePlaysItselfWithoutScoreAndNextPicksAnotherSong()
    {
        using var scenes = new Scenes();
        var life = Facade.UserService.Get().life;
        // Appreciate mode takes no life, and its bar shows the song name.
        WindowManager.PlayAppreciateGame(10001);
        var name = Wait<ShowSongNamePage>();
        Assert.Equal(Facade.SongService.GetSongVoBySongId(10001).showName, name.nameText.text);
        var gameUi = Object.FindObjectOfType<GameUI>();
        var bar = gameUi.appreciateMode.GetComponent<AppreciateBar>();
        Assert.True(bar.gameObject.activeSelf);
        Assert.Equal(name.nameText.text, bar.songName.text);

        var played = 0;
        UnityEngine.Events.UnityAction<KeyNode, int, int> onPlay = (_, _, _) => played++;
        KeyNodeEvent.OnKeyPlay.AddListener(onPlay);
        try
        {
            // Ten keys play by themselves with no tapping.
            Until(() => played >= 10, 20);
        }
        finally
        {
            KeyNodeEvent.OnKeyPlay.RemoveListener(onPlay);
        }
        Assert.Null(Object.FindObjectOfType<ReviveUI>());
        Assert.Equal(life, Facade.UserService.Get().life);
        // No score is kept: the text is empty or 0.
        Assert.True(gameUi.scoreText.text == "" || gameUi.scoreText.text == "0");

        // Next destroys this GameUI and loads another song in appreciate mode.
        bar.nextBtn.onClick.Invoke();
        Until(() => !gameUi, 5);
        Wait<ShowSongNamePage>(5);
        gameUi = Object.FindObjectOfType<GameUI>();
        Assert.True(gameUi.appreciateMode.activeSelf);

        // the song's end is a win that goes on to another song, with no second round of this one
        var (wins, rounds) = (0, 0);
        UnityEngine.Events.UnityAction onWin = () => wins++, onRound = () => rounds++;
        GameEvent.OnGameWin.AddListener(onWin);
        GameEvent.OnSongPlayComplete.AddListener(onRound);
        try
        {
            Until(() => wins > 0, 60);
        }
        finally
        {
            GameEvent.OnGameWin.RemoveListener(onWin);
            GameEvent.OnSongPlayComplete.RemoveListener(onRound);
        }
        // The song ends in exactly one win and no round-complete event.
        Assert.Equal((1, 0), (wins, rounds));
        Until(() => !gameUi, 5);
    }

    [Fact]
    public void WithoutLifeNoSongStartsAndHomeOffersPower()
    {
        using var scenes = new Scenes();
        // Drains life to 0 by increasing it by minus its current value.
        Facade.UserService.IncreaseLife(-Facade.UserService.Get().life);
        WindowManager.PlaySingleGame(10001);
        var prepare = Wait<PreparePlayUI>();
        prepare.playButton.onClick.Invoke();
        Engine.Run(null, 5, false);
        // With no life the prepare window stays open and nothing plays.
        Assert.True(prepare && Tiles().Length == 0 && Facade.UserService.Get().life == 0);

        WindowManager.GoHome();
        Wait<HomePage>(5).playBtn.onClick.Invoke();
        // With no life, Home's play button opens GetPower and starts no scene load.
        Wait<GetPower>(2);
        Assert.False(WindowManager.instance.isSceneLoading);
    }

    [Fact]
    public void HomeShowsCountersLocksAndHomeSongRunsItsStartChainAndRecoversLife()
    {
        using var scenes = new Scenes();
        // Two lives short, so the one recovered in 1.5 s leaves life at MaxEnergy - 1.
        Facade.UserService.IncreaseLife(-2);
        // Home counts its coin text up from this value to the real amount.
        Home.lastCoinCount = Facade.UserService.Get().coin; // what Home showed last
        Facade.UserService.IncreaseCoin(10);
        Facade.LifeService.Get().lastRecoverTimestamp -= GameConfig.EnergyRecoverTime - 1500; // the next life is 1.5 s away
        var user = Facade.UserService.Get();
        WindowManager.GoHome();
        var home = Wait<Home>(5);
        var homePage = Wait<HomePage>(5);
        // Home's deferred start (GameManager.AsyncInit, once a run): ads ready, configs hot-updated from the CDN
        Assert.True(AdSDKManager.isAdSDKManagerInit);
        GameServerFixture.RunUntil(() => JsonManager.LoadFromLocalStorage<ConfigResource<System.Collections.Generic.List<ResourceItem>>>(
            ConfigResourceName.ResourcesVersion.GetLocalPath()) != null);
        Assert.Equal(user.star.ToString(), homePage.star.text);
        Assert.Equal(Facade.SongService.GetHomeSongVo().showName, homePage.songName.text);
        // Tabs 2 and 3 unlock at 20 and 15 stars, and their lock images show the reverse.
        Assert.Equal(user.star >= 20, home.pageSwitcher.tabBar.buttons[2].GetComponent<Button>().interactable);
        Assert.Equal(user.star >= 15, home.pageSwitcher.tabBar.buttons[3].GetComponent<Button>().interactable);
        Assert.Equal(user.star < 20, home.pkLock.activeSelf);
        Assert.Equal(user.star < 15, home.catsLock.activeSelf);

        var arrived = 0;
        // Counts coin particles reaching the counter.
        home.coins.OnParticleEnter.AddListener(() => arrived++);
        var closed = new System.Collections.Generic.HashSet<Object>();
        // Closes each popup once, since HashSet.Add is true only the first time, until Home's mask
        // goes away.
        Until(() =>
        {
            foreach (var sign in Object.FindObjectsOfType<Sign>().Where(closed.Add)) GameServerFixture.Press(sign, "CloseBtn");
            foreach (var cat in Object.FindObjectsOfType<CatRandomWindow>().Where(closed.Add)) GameServerFixture.Press(cat, "CloseBtn");
            foreach (var unlock in Object.FindObjectsOfType<LevelUnlockPage>().Where(closed.Add)) GameServerFixture.Press(unlock, "CloseBtn");
            return !home.mask.activeSelf;
        }, 20);
        Assert.Equal(16, arrived);
        // Two short, plus the life recovered after 1.5 s, leaves one short of the maximum.
        Assert.Equal(GameConfig.MaxEnergy - 1, user.life);
        // The counters settle on the real values.
        Until(() => home.coin.text == user.coin.ToString() && home.life.text == user.life.ToString(), 3);

        // coins and cat food that change while Home is open, or come back from a backup, count on from what Home shows
        var (coins, catFood) = (user.coin, user.catFood);
        // One step after a change, the text still shows the value before that change.
        void Change(int more) { Facade.UserService.IncreaseCoin(more); Facade.UserService.IncreaseCatFood(more); Engine.Step(); }
        Change(100);
        Engine.Run(null, 3f, false);
        Change(1);
        // The display reads +100 after the +1 change, because the +1 has not been counted in yet.
        Assert.Equal(((coins + 100).ToString(), (catFood + 100).ToString()), (home.coin.text, home.catFood.text));
        Engine.Run(null, 3f, false);
        (user.coin, user.catFood) = (coins, catFood);
        Facade.UserService.SaveUser(user); // as a restore does
        Change(1);
        // After the save resets the values, the next change counts from the restored amounts and
        // not from the higher display.
        Assert.Equal((coins.ToString(), catFood.ToString()), (home.coin.text, home.catFood.text));

        homePage.playBtn.onClick.Invoke();
        // Home's play button prepares the home song.
        Assert.Equal(Facade.SongService.GetHomeSongVo().showName, Wait<PreparePlayUI>(5).songName.text);
    }
}
