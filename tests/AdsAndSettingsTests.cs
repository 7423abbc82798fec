/*
 * Drives the game's ad, analytics, settings, sign-in, ranking and reward windows through their own
 * classes on a booted game, then checks the windows, the player's data, the server state and the
 * log. Each instance calls BootGame, collects every log message until Dispose, and steps the ad
 * dev mode back to Normal. Tests advance the engine with Engine.Step, Engine.Run and RunUntil,
 * while callbacks fill lists that are read under a lock. The ad manager's private key lists,
 * preload pools and show indexes are read and edited by reflection, and any key list a test edits
 * is copied first and put back in finally.
 */
extern alias server;
// The ad system, analytics, window tweens, the settings screen, the device stand-in, the Facebook test screen,
// rankings and the season reward window, run through the game's own classes on the booted game.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using EvroVan.AdSDK;
using EvroVan.AdSDK.Applovin;
using EvroVan.AdSDK.Common;
using EvroVan.AdSDK.Facebook;
using EvroVan.Enumeration;
using EvroVan.Enumeration.Resource;
using EvroVan.Manager;
using EvroVan.Manager.Resource;
using EvroVan.Model;
using EvroVan.UI.Game.GameOverLuckyTime;
using EvroVan.UI.RankList;
using EvroVan.UI.Rule;
using EvroVan.UI.Setting;
using EvroVan.VO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static EvroVan.Common.Constant;
using static GameServerFixture;

public class AdsAndSettingsTests : IDisposable
{
    /// <summary>
    /// Holds every message logged since this instance subscribed; Logged searches it by substring,
    /// and one test clears it so it sees only later messages.
    /// </summary>
    readonly List<string> logs = new List<string>();

    public AdsAndSettingsTests()
    {
        // Only messages logged after BootGame returns are collected, because the handler is
        // attached afterwards.
        BootGame();
        Application.logMessageReceived += OnLog;
        // The dev-mode status outlives each test, so a status left at Success, Fail or Skip would
        // otherwise force the ad results here.
        SetAdDevMode("Normal");
    }

    /// <summary>
    /// xUnit makes a new instance for each test, so without this every finished instance would go
    /// on collecting later messages.
    /// </summary>
    public void Dispose() => Application.logMessageReceived -= OnLog;

    void OnLog(string message, string stack, LogType type)
    {
        lock (logs) logs.Add(message);
    }

    /// <summary>
    /// A message matches if it contains the text anywhere, so "value=-7" also matches a longer
    /// message that includes it.
    /// </summary>
    bool Logged(string text)
    {
        lock (logs) return logs.Any(l => l.Contains(text));
    }

    // The dev-mode cycle is process-wide: step it to the wanted status.
    static void SetAdDevMode(string status)
    {
        // Four NextStatus calls go once round the cycle Normal, Success, Fail, Skip; from Fail it
        // takes two steps (Skip, then Normal), and a status outside the cycle fails the assertion.
        for (int i = 0; i < 4 && AdDevModeManager.GetStatusString() != status; i++)
            AdDevModeManager.NextStatus();
        Assert.Equal(status, AdDevModeManager.GetStatusString());
    }

    /// <summary>
    /// A list comes back as the manager's live list, so Clear or AddRange on it changes what the
    /// manager uses; an int comes back as a copy and must be read again to see it move.
    /// </summary>
    static T Private<T>(string name) =>
        (T)typeof(AdSDKManager).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);

    // The window of that type an action opens (windows other tests left open stay out).
    static T Opened<T>(Action open) where T : UnityEngine.Object
    {
        // The snapshot keeps earlier windows out; Single throws unless exactly one new window of
        // that type exists after the action and one engine step.
        var before = UnityEngine.Object.FindObjectsOfType<T>();
        open();
        Engine.Step();
        return UnityEngine.Object.FindObjectsOfType<T>().Single(w => !before.Contains(w));
    }

    static List<AdShowResult> Collect(Action<Action<AdShowResult>> show)
    {
        // Returns at once, and the callback appends under a lock as the engine runs, so callers
        // poll the list with RunUntil.
        var results = new List<AdShowResult>();
        show(r => { lock (results) results.Add(r); });
        return results;
    }

    static bool Has(List<AdShowResult> results, Func<AdShowResult, bool> result)
    {
        lock (results) return results.Any(result);
    }

    // One rewarded ad, shown until it ends one way or another.
    static AdShowResult ShowRewardedOnce()
    {
        // The first result other than Show marks the end of the ad, and the last result is
        // returned, so [Show, Skip] gives Skip.
        var results = Collect(AdSDKManager.Instance.ShowRewarded);
        RunUntil(() => Has(results, r => r != AdShowResult.Show), 25f);
        return results.Last();
    }

    // The rewarded ads preloaded before are shown until the next one comes from that platform, the only one left.
    static void ShowRewardedUntilNextIs(string platform)
    {
        // Each pass preloads and waits for an unshown item at the show index; if that item's
        // platform is the wanted one the method returns, otherwise the ad is shown so the index
        // moves past it.
        var pool = Private<List<AdShowItem>>("rewardedShowItemList");
        while (true)
        {
            AdSDKManager.Instance.PreLoadReward();
            RunUntil(() => pool.Count > Private<int>("currentShowRewardIndex"));
            if (pool[Private<int>("currentShowRewardIndex")].platformKey.platform == platform)
                return;
            ShowRewardedOnce();
        }
    }

    /// <summary>
    /// Only the owner's runtime type is searched, so a private field declared on a base class gives
    /// null, and GetValue then throws NullReferenceException.
    /// </summary>
    static T Field<T>(object owner, string name) =>
        (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);

    [Fact]
    public void RewardedAdPreloadedInConfigOrderPaysTheLuckyChest()
    {
        var config = JsonManager.Load<AdConfig>(ConfigResourceName.AdKeyAndroid);
        var preloaded = Private<List<AdShowItem>>("rewardedShowItemList");
        // (int)UADControlType.WITHDRAW serves as a count here: the wait ends once that many
        // rewarded ads are preloaded, and their platforms must follow the Android config's order.
        RunUntil(() => preloaded.Count >= (int)UADControlType.WITHDRAW);
        Assert.Equal(config.rewarded.Take((int)UADControlType.WITHDRAW).Select(k => k.platform),
            preloaded.Take((int)UADControlType.WITHDRAW).Select(i => i.platformKey.platform));

        var lucky = (LuckyTimeUI)WindowManager.Show("LuckyTimeUI");
        Engine.Step();
        lucky.SeeAdToOpenBtn.onClick.Invoke();
        // Coins rise only after the rewarded ad has played and paid; the click must also log the
        // show and success analytics items and hide the button.
        RunUntil(() => lucky.CoinCount > 0, 25f);
        Assert.True(Logged("item_id=gg_game_over_lucky_show") && Logged("item_id=gg_game_over_lucky_success"));
        Assert.False(lucky.SeeAdToOpenBtn.gameObject.activeSelf);
        lucky.Remove();
    }

    [Fact]
    public void InterstitialCountsGamesWithStarsThenShowsAfterAPreload()
    {
        var cadence = InterstitialAdManager.GetInstance();
        // Games one star short never show the ad across twice GameOverInterstitialAdCount games,
        // so any counting of them toward a show would have come due within these calls.
        for (int i = 0; i < 2 * GameConfig.GameOverInterstitialAdCount; i++)
            Assert.False(cadence.gameOverCheckIsShowInterstitialAd(GameConfig.GameOverInterstitialNeedStar - 1));
        // Earlier tests may leave the counter anywhere, so the first game that shows the ad is
        // searched for within one full cadence.
        int shownAt = Enumerable.Range(1, GameConfig.GameOverInterstitialAdCount)
            .First(n => cadence.gameOverCheckIsShowInterstitialAd(GameConfig.GameOverInterstitialNeedStar));
        Assert.InRange(shownAt, 1, GameConfig.GameOverInterstitialAdCount);
        // From there one show comes every GameOverInterstitialAdCount qualifying games: with a
        // count of 3, the results are false, false, then true.
        for (int i = 1; i < GameConfig.GameOverInterstitialAdCount; i++)
            Assert.False(cadence.gameOverCheckIsShowInterstitialAd(GameConfig.GameOverInterstitialNeedStar));
        Assert.True(cadence.gameOverCheckIsShowInterstitialAd(GameConfig.GameOverInterstitialNeedStar));

        var pool = Private<List<AdShowItem>>("interstitialShowItemList");
        var first = Collect(AdSDKManager.Instance.ShowInterstitial);
        if (first.SequenceEqual(new[] { AdShowResult.Failed })) // nothing was loaded: that show asked for a preload
            RunUntil(() => pool.Count > Private<int>("currentShowInterstitialIndex"));
        else
            RunUntil(() => first.Contains(AdShowResult.Success));
        // Once an ad is loaded, or the first one has played, a further show must answer exactly
        // Show and then Success.
        var shown = Collect(AdSDKManager.Instance.ShowInterstitial);
        RunUntil(() => shown.Contains(AdShowResult.Success));
        Assert.Equal(new[] { AdShowResult.Show, AdShowResult.Success }, shown);
    }

    [Fact]
    public void BannerShowsFromTheFirstPlatformAndTheFacebookNativeBannerFillsItsWindow()
    {
        // The banner is hidden first so that one left up by an earlier test does not decide the
        // result.
        AdSDKManager.Instance.HideBanner();
        var banner = Collect(cb => AdSDKManager.Instance.ShowBanner(cb));
        RunUntil(() => banner.Count > 0);
        Assert.Equal(AdShowResult.Show, banner[0]);
        Assert.True(Logged("admob showBannerRelative " + JsonManager.Load<AdConfig>(ConfigResourceName.AdKeyAndroid).banner[0].key));
        AdSDKManager.Instance.HideBanner();

        var key = AdSDKManager.GetFacebookBannerKey();
        AdSDKManager.isFacebookConnect = false;
        // Asserted with no engine step, so without a connection the failure comes back at once.
        var offline = Collect(cb => FacebookAdManager.Instance.ShowBanner(key, cb, 220f));
        Assert.Equal(new[] { AdShowResult.Failed }, offline); // no connection to Facebook: no window

        AdSDKManager.Instance.CheckFacebookConnect(); // servers.json points the check at the server stand-in
        RunUntil(() => AdSDKManager.isFacebookConnect);
        try
        {
            List<AdShowResult> native = null;
            var window = Opened<FacebookNativeAd>(() => native = Collect(cb => FacebookAdManager.Instance.ShowBanner(key, cb, 220f)));
            RunUntil(() => native.Contains(AdShowResult.Show));
            // The native window's body carries the ad key, and its call-to-action button gets a
            // caption.
            Assert.Contains(key, window.body.text);
            Assert.False(string.IsNullOrEmpty(window.callToActionButton.GetComponentInChildren<Text>().text));
            // The window takes the requested height less 10, so 220 gives a sizeDelta.y of 210.
            Assert.Equal(220f - 10f, window.GetComponent<RectTransform>().sizeDelta.y);
            FacebookAdManager.Instance.HideBanner();
            Engine.Step();
            // A destroyed window converts to false, so HideBanner must have destroyed it within
            // one step.
            Assert.False(window);
        }
        finally
        {
            AdSDKManager.isFacebookConnect = false;
        }
    }

    [Fact]
    public void DevModeCycleFromTheSettingsDebugButtonDecidesTheAdResult()
    {
        var page = (Setting)WindowManager.Show("SettingPage");
        Engine.Step();
        for (int i = 0; i < 10; i++)
            Press(page, "VersionInfo"); // the tenth press shows the debug buttons
        var label = page.adResolve.GetComponentsInChildren<Text>()[1];
        Assert.Equal("Normal", label.text);
        var seen = new List<string>();
        for (int i = 0; i < 4; i++)
        {
            Press(page, "AdResolve");
            seen.Add(label.text);
        }
        Assert.Equal(new[] { "Success", "Fail", "Skip", "Normal" }, seen);

        // Presses count on from the last status: Normal plus 2 is Fail, Fail plus 1 is Skip, and
        // Skip plus 2 wraps through Normal to Success; each forced result comes alone, without
        // Show.
        foreach (var (clicks, expected) in new[] { (2, AdShowResult.Failed), (1, AdShowResult.Skip), (2, AdShowResult.Success) })
        {
            for (int i = 0; i < clicks; i++)
                Press(page, "AdResolve");
            var results = Collect(AdSDKManager.Instance.ShowRewarded);
            RunUntil(() => results.Count > 0, 6f);
            Assert.Equal(new[] { expected }, results); // the test ad answers after its countdown
        }
        SetAdDevMode("Normal");
        page.Remove();
    }

    [Fact]
    public void AnalyticsEventsReachFirebase()
    {
        // Earning 7 coins must reach the log as a Firebase earn_virtual_currency event carrying 7;
        // taking them back must log nothing for -7.
        var coin = Facade.UserService.Get().coin;
        Facade.UserService.IncreaseCoin(7);
        Assert.Equal(coin + 7, Facade.UserService.Get().coin);
        Assert.True(Logged("Firebase event earn_virtual_currency {virtual_currency_name=coin, value=7}"));
        Facade.UserService.IncreaseCoin(-7);
        Assert.False(Logged("value=-7"));
    }

    [Fact]
    public void WindowTweensInFromNothingThenCallsBack()
    {
        var page = (FightDescriptionPage)WindowManager.Show("FightDescriptionPage");
        int rows = page.content.GetComponentsInChildren<LvTemplate>().Length;
        Engine.Step(0.02f);
        // After 0.02 the window is still small, scaling up from near zero, and no rating rows have
        // been added yet.
        Assert.InRange(page.transform.localScale.x, 0f, 0.5f);
        Assert.Equal(rows, page.content.GetComponentsInChildren<LvTemplate>().Length);
        Engine.Run(null, 0.5f, false);
        Assert.Equal(Vector3.one, page.transform.localScale);
        // Once the tween ends at full scale, one row for each rating rule has been added to the
        // rows that were there at first.
        Assert.Equal(rows + Facade.TrophyService.ListRatingRules().Count, page.content.GetComponentsInChildren<LvTemplate>().Length);
        page.Remove();
    }

    [Fact]
    public void SettingsShowTheCountsAndTheSoundAndDebugButtonsChangeThem()
    {
        var page = (Setting)WindowManager.Show("SettingPage");
        Engine.Step();
        Assert.Equal(Facade.UserService.Get().star.ToString(), page.starCount.GetComponent<Text>().text);
        Assert.Equal(Facade.ItemOwnService.ListItemsByType(ItemType.Song).Count.ToString(), page.songCount.GetComponent<Text>().text);
        Assert.Equal(Facade.ItemOwnService.ListItemsByType(ItemType.Cat).Count.ToString(), page.catCount.GetComponent<Text>().text);
        for (int i = 0; i < 10; i++)
            Press(page, "VersionInfo");

        var sound = Facade.UserService.Get().soundOn;
        // Each press flips the sound setting and the icons, and logs setting_sound_off when sound
        // was on and setting_sound_on when it was off; the second press puts it back.
        Press(page, "SoundBtn");
        Assert.Equal(!sound, Facade.UserService.Get().soundOn);
        Assert.Equal(!sound, page.onIcon.activeSelf);
        Assert.Equal(sound, page.offIcon.activeSelf);
        Assert.True(Logged("item_id=setting_sound_" + (sound ? "off" : "on")));
        Press(page, "SoundBtn");
        Assert.Equal(sound, Facade.UserService.Get().soundOn);

        var fx = GameConfig.ShowPlayFX;
        Press(page, "ShowPlayFX");
        // The label shows the new value as bool.ToString writes it, True or False, and the second
        // press restores it.
        Assert.Equal((!fx).ToString(), page.showPlayFX.GetComponentsInChildren<Text>()[1].text);
        Press(page, "ShowPlayFX");
        var (coin, life, food) = (Facade.UserService.Get().coin, Facade.UserService.Get().life, Facade.UserService.Get().catFood);
        foreach (var button in new[] { "AddCoin", "AddLife", "AddCatFood" })
            Press(page, button);
        // The three debug buttons add 1000 coins, 100 lives and 1000 cat food, which are taken
        // back just below.
        Assert.Equal((coin + 1000, life + 100, food + 1000), (Facade.UserService.Get().coin, Facade.UserService.Get().life, Facade.UserService.Get().catFood));
        Facade.UserService.IncreaseCoin(-1000); // the other tests go on with the player's own counts
        Facade.UserService.IncreaseLife(-100);
        Facade.UserService.IncreaseCatFood(-1000);
        page.Remove();
    }

    [Fact]
    public void SettingsOpenTheLanguageWindowAndTheirLinks()
    {
        var page = (Setting)WindowManager.Show("SettingPage");
        Engine.Step();
        var languages = Opened<LanguageWindow>(() => Press(page, "Language"));
        Assert.Equal(Facade.LanguageService.GetBaseShowName("Language"), languages.Title.text);
        Press(languages, "CloseBtn");
        Engine.Run(null, 0.5f, false);
        Assert.False(languages);

        Press(page, "PolicyBtn");
        Assert.True(Logged("OpenURL: " + Elvinex.Util.DetectLocationUtil.CdnUrl + GameConfig.PrivacyUrl));
        Press(page, "FeedBackBtn"); // the device has no Facebook app: its page opens in the browser
        Assert.True(Logged("getInstalledPackages"));
        Assert.True(Logged("OpenURL: https://www.facebook.com/"));
        Assert.False(Logged("OpenURL: fb://"));
        page.Remove();
    }

    [Fact]
    public void ShareFromTheGameOverWindowGoesToTheDevice()
    {
        var gameOver = (EvroVan.UI.Game.GameOverUI)WindowManager.Show("GameOverUI");
        Engine.Step();
        gameOver.shareButton.onClick.Invoke();
        // The share text is the fixed invitation followed by the CDN address and
        // GameConfig.WelcomeUrl, and the click is also logged for analytics.
        Assert.True(Logged("NativeShare.Call share(Join the EvroVan 2019 into the rhythm wave! visit: " + Elvinex.Util.DetectLocationUtil.CdnUrl + GameConfig.WelcomeUrl));
        Assert.True(Logged("item_id=game_over_click_share"));
        gameOver.Remove();
    }

    [Fact]
    public void SigningOutFromSettingsThenInAgainRestoresTheAccountsBackup()
    {
        foreach (var stale in UnityEngine.Object.FindObjectsOfType<Setting>())
            stale.Remove(); // the sign-out window asks the one settings page there is
        var page = (Setting)WindowManager.Show("SettingPage");
        Engine.Step();
        // A user signed in with Facebook is signed out first, so the press below always starts
        // from a guest.
        if (Facade.UserInfoService.Get()?.type == UserType.normal)
        {
            page.OnFacebookLoginClicked(); // a signed-in user is signed out first, and the device goes on as a guest
            RunUntil(() => Facade.UserInfoService.Get()?.type == UserType.temp);
        }
        Press(page, "LoginBtn");
        RunUntil(() => Facade.UserInfoService.Get()?.type == UserType.normal);
        Engine.Run(null, 1f); // the new account's backup, or the known account's restore
        var me = Facade.UserInfoService.Get();
        // Finds the server account bound to the current Facebook user id; the local user id must
        // equal its id.
        var account = Server.State.FindByBinding(1, Facebook.Unity.AccessToken.CurrentAccessToken.UserId);
        Assert.Equal(account.Id, me.id);
        // The extra 37 coins give a count to look for in the backup and again after the restore.
        Facade.UserService.IncreaseCoin(37);
        var coins = Facade.UserService.Get().coin;

        var signOut = Opened<SignOutWindow>(() => Press(page, "LogoutBtn")); // backs the data up, then asks
        // The backup is uploaded before the window asks; the server's stored JSON is read under
        // Server.State.Sync until its user.coin equals the local count.
        RunUntil(() => { lock (Server.State.Sync) return account.Backup != null && (int)JsonNode.Parse(account.Backup)["user"]["coin"] == coins; });
        Press(signOut, "SureBtn");
        // Confirming clears the local user, logs Facebook out and shows the login button, and the
        // local coin count no longer matches the backed-up one.
        Assert.Null(Facade.UserInfoService.Get());
        Assert.False(Facebook.Unity.FB.IsLoggedIn);
        Assert.True(page.loginBtn.activeSelf);
        Assert.NotEqual(coins, Facade.UserService.Get().coin);
        RunUntil(() => Facade.UserInfoService.Get()?.type == UserType.temp); // the device goes on as a new guest

        Press(page, "LoginBtn"); // the bound account is found again, so its backup comes back
        // Signing in again finds the bound account, and its backup brings back both the id and the
        // coin count.
        RunUntil(() => Facade.UserInfoService.Get()?.type == UserType.normal && Facade.UserService.Get().coin == coins);
        Assert.Equal(me.id, Facade.UserInfoService.Get().id);
        Assert.False(page.loginBtn.activeSelf);
        page.Remove();
    }

    [Fact]
    public void RankListPageShowsTheServersRanking()
    {
        var season = Server.State.CurrentSeasonId();
        var nickname = "Top" + Guid.NewGuid().ToString("N").Substring(0, 6);
        // Server state is changed under its Sync lock, and the test expects 100000 cups in the
        // current season to put this user first.
        lock (Server.State.Sync)
            Server.State.AddCups(Server.State.NewUser(1, nickname).Id, season, 100000);
        if (Facade.UserInfoService.Get() == null) // signed in as a guest, as Home does
            Facade.UserInfoService.InitUserInfo();
        RunUntil(() => Facade.UserInfoService.Get() != null);
        bool loaded = false;
        Facade.SeasonService.LoadDataFromServer(() => loaded = true);
        RunUntil(() => loaded);

        var page = (RankListPage)WindowManager.Show("RankListPage");
        RunUntil(() => page.rankListView.dataList?.Count > 0);
        var first = (RankingVO)page.rankListView.dataList[0].rowData;
        Assert.Equal((1, nickname), (first.Order, first.Nickname));
        // The own-ranking panel shows exactly when RankingService holds a ranking, and the login
        // button shows exactly when the panel does not.
        Assert.Equal(Facade.RankingService.Get() != null, page.myRankingInfo.gameObject.activeSelf);
        Assert.NotEqual(page.myRankingInfo.gameObject.activeSelf, page.loginButton.gameObject.activeSelf);
        Assert.False(page.noDataMask.activeSelf);
        page.Remove();
    }

    [Fact]
    public void SeasonRewardWindowShowsTheRewardAndPaysItOnClose()
    {
        var window = (SeasonRewardWindow)WindowManager.Show("SeasonRewardWindow", 0.6f);
        // After one step the texts show the 120 coins and 30 food passed to updateView.
        window.updateView("Gold", 120, 30);
        Engine.Step();
        Assert.Equal(("120", "30"), (window.coinText.text, window.foodText.text));
        var (coin, food) = (Facade.UserService.Get().coin, Facade.UserService.Get().catFood);
        Press(window, "SureBtn");
        // Confirming closes the window within half a second and pays what it showed.
        Engine.Run(null, 0.5f, false);
        Assert.False(window);
        Assert.Equal((coin + 120, food + 30), (Facade.UserService.Get().coin, Facade.UserService.Get().catFood));
    }

    [Fact]
    public void RewardedAdsPlayOneAfterAnotherWhateverThePlatformOrder()
    {
        // This is the live key list the manager loads rewarded ads from, reordered in place;
        // shipped is a copy for restoring.
        var keys = Private<List<AdPlatformKey>>("rewardedPlatformKeys");
        var shipped = keys.ToList();
        try
        {
            // the platforms as an ad_key_android.json ordered vungle, facebook, ... (then facebook, vungle, ...) gives them
            foreach (var order in new[] { new[] { AdPlatform.VUNGLE, AdPlatform.FACEBOOK }, new[] { AdPlatform.FACEBOOK, AdPlatform.VUNGLE } })
            {
                // Single needs each named platform exactly once; the named ones go first and the
                // rest follow in shipped order, so [A, FACEBOOK, VUNGLE, B] becomes [VUNGLE,
                // FACEBOOK, A, B].
                var first = order.Select(p => shipped.Single(k => k.platform == p)).ToList();
                keys.Clear();
                keys.AddRange(first.Concat(shipped.Except(first)));
                // Twice as many ads as keys are shown, and each must end in Success; the message
                // names the order and the results.
                for (int i = 0; i < 2 * keys.Count; i++)
                {
                    var results = Collect(AdSDKManager.Instance.ShowRewarded);
                    RunUntil(() => results.Contains(AdShowResult.Success) || results.Contains(AdShowResult.Failed), 25f);
                    Assert.True(results.Last() == AdShowResult.Success, $"rewarded ad {i + 1} of the order {string.Join(",", keys.Select(k => k.platform))}: {string.Join(",", results)}");
                }
            }
        }
        finally
        {
            keys.Clear();
            keys.AddRange(shipped);
        }
    }

    [Fact]
    public void TwoRewardedRequestsInQuickSuccessionShowTwoAdsEachAnsweringItsCaller()
    {
        var pool = Private<List<AdShowItem>>("rewardedShowItemList");
        AdSDKManager.Instance.PreLoadReward();
        // At least two ads must be loaded and unshown before the double request.
        RunUntil(() => pool.Count - Private<int>("currentShowRewardIndex") >= 2);
        int next = Private<int>("currentShowRewardIndex");
        var first = Collect(AdSDKManager.Instance.ShowRewarded); // a double tap on a reward button
        var second = Collect(AdSDKManager.Instance.ShowRewarded);
        RunUntil(() => Has(first, r => r == AdShowResult.Success) && Has(second, r => r == AdShowResult.Success), 25f);
        // Each request used its own ad, so the index moved by exactly two.
        Assert.Equal(next + 2, Private<int>("currentShowRewardIndex"));
        Assert.DoesNotContain(AdShowResult.Failed, first.Concat(second));
    }

    [Fact]
    public void RewardedAdNotLoadedInTimeFailsOnTheMainThread()
    {
        var keys = Private<List<AdPlatformKey>>("rewardedPlatformKeys");
        var shipped = keys.ToList();
        try
        {
            keys.Clear(); // no platform left to load from
            Engine.Run(null, 0.2f); // loads under way end
            var pool = Private<List<AdShowItem>>("rewardedShowItemList");
            // The remaining preloaded ads are shown until none is left, so the next request has
            // nothing to play.
            while (pool.Count > Private<int>("currentShowRewardIndex"))
                ShowRewardedOnce();
            var waited = typeof(AdSDKManager).GetField("currentAdTimeout", BindingFlags.NonPublic | BindingFlags.Instance);
            var threads = new List<int>();
            // The wrapper records the thread each result arrives on, then hands the result to
            // Collect.
            var results = Collect(cb => AdSDKManager.Instance.ShowRewarded(r => { lock (threads) threads.Add(Environment.CurrentManagedThreadId); cb(r); }));
            // the twenty seconds' wait for an ad, cut short
            RunUntil(() => { waited.SetValue(AdSDKManager.Instance, 19_900); return results.Count > 0; });
            // With nothing loaded, the wait ends in a single Failed with no Show before it.
            Assert.Equal(new[] { AdShowResult.Failed }, results);
            Assert.Equal(new[] { Environment.CurrentManagedThreadId }, threads); // the caller's window is touched on the main thread
        }
        finally
        {
            keys.Clear();
            keys.AddRange(shipped);
        }
    }

    [Fact]
    public void RewardedAdClosedEarlyIsSkippedAndOneThatCannotShowFailsThenItsPlatformLoadsAgain()
    {
        var keys = Private<List<AdPlatformKey>>("rewardedPlatformKeys");
        var shipped = keys.ToList();
        try
        {
            if (UnityEngine.Object.FindObjectOfType<AdGameObject>().handleApplovinLoaded == null)
            {
                // A start the tests ran again in this process made a new listener object, which the process's one
                // ad start never bound: AppLovin's answers went unheard, and its rewarded load stayed under way.
                ApplovinAdManager.Instance.Init();
                // The load left under way is marked as failed, so it no longer counts as one in
                // progress.
                typeof(ApplovinAdManager).GetField("rewardedLoadState", BindingFlags.NonPublic | BindingFlags.Static)
                    .SetValue(null, SingleAdLoadState.LoadFail);
            }
            // Only AppLovin keys are left, and ads are shown until an AppLovin one is next.
            keys.RemoveAll(k => k.platform != AdPlatform.APPLOVIN);
            ShowRewardedUntilNextIs(AdPlatform.APPLOVIN);
            // The flag makes the next rewarded AppLovin video close before its end; the Success
            // that follows shows the flag does not carry over.
            AppLovin.closeNextRewardedEarly = true;
            Assert.Equal(AdShowResult.Skip, ShowRewardedOnce()); // no reward for a video closed before its end
            ShowRewardedUntilNextIs(AdPlatform.APPLOVIN);
            Assert.Equal(AdShowResult.Success, ShowRewardedOnce());

            keys.Clear();
            keys.AddRange(shipped.Where(k => k.platform == AdPlatform.UNITY));
            ShowRewardedUntilNextIs(AdPlatform.UNITY);
            UnityEngine.Advertisements.Advertisement.hasFill = false; // the preloaded ad is gone when it is to show
            Assert.Equal(AdShowResult.Failed, ShowRewardedOnce());
            UnityEngine.Advertisements.Advertisement.hasFill = true;
            ShowRewardedUntilNextIs(AdPlatform.UNITY); // the platform is asked again, and loads
            Assert.Equal(AdShowResult.Success, ShowRewardedOnce());
        }
        finally
        {
            // These flags are static, so they and the keys are put back even when an assertion
            // fails.
            AppLovin.closeNextRewardedEarly = false;
            UnityEngine.Advertisements.Advertisement.hasFill = true;
            keys.Clear();
            keys.AddRange(shipped);
        }
    }

    [Fact]
    public void BannerShownBeforeItLoadsStaysAndHidingReachesEveryPlatform()
    {
        var config = JsonManager.Load<AdConfig>(ConfigResourceName.AdKeyAndroid);
        var admob = new EvroVan.AdSDK.Admob.AdmobBanner();
        var loaded = new List<SingleAdLoadState>();
        // The AdMob banner is shown before its load answers; once it loads its view must be
        // visible, so the early Show was kept.
        admob.RequestAd(config.banner[0].key, loaded.Add);
        admob.Show(r => { });
        RunUntil(() => loaded.Count > 0);
        Assert.True(Field<GoogleMobileAds.Api.BannerView>(admob, "bannerView").Visible);

        var facebook = new FacebookBanner(AdSDKManager.GetFacebookBannerKey());
        facebook.RequestAd(loaded.Add);
        // The Facebook banner is shown only after a successful load; it answers exactly Show and
        // marks its native view as shown.
        RunUntil(() => facebook.loadState == SingleAdLoadState.LoadSuccess);
        var shown = Collect(facebook.Show);
        var view = Field<AudienceNetwork.AdView>(facebook, "adView");
        Assert.True(shown.SequenceEqual(new[] { AdShowResult.Show }) && view.Shown);
        facebook.HideBanner();
        Assert.False(view); // the native view is released, not only let go

        var keys = Private<List<AdPlatformKey>>("bannerPlatformKeys");
        var shipped = keys.ToList();
        try
        {
            // With only AppLovin banner keys left, ShowBanner logs the first key as shown without
            // any engine step.
            keys.RemoveAll(k => k.platform != AdPlatform.APPLOVIN);
            AdSDKManager.Instance.HideBanner();
            AdSDKManager.Instance.ShowBanner(r => { });
            Assert.True(Logged("AppLovin banner shown " + keys[0].key));
            // The log is cleared so the hidden message below cannot come from an earlier line.
            lock (logs) logs.Clear();
            AdSDKManager.Instance.HideBanner();
            Assert.True(Logged("AppLovin banner hidden"));
        }
        finally
        {
            keys.Clear();
            keys.AddRange(shipped);
        }
    }
}

// The Facebook test screen starts the services again (Constant.Init), as a screen of its own would: it runs after
// every other test (tests/TestSetup.cs), which would otherwise meet each listener twice.
public class FacebookTestScreenTests
{
    [Fact]
    public void FacebookTestScreenSignsInThroughTheServer()
    {
        // Token and user info are cleared so the screen's sign-in starts with no account and goes
        // through the server.
        BootGame();
        Facade.AuthService.clearToken();
        Facade.UserInfoService.clearUserInfo();
        var screen = new GameObject("TestFacebook").AddComponent<TestFacebook>();
        Engine.Step();
        screen.onLoginClicked();
        RunUntil(() => Facade.UserInfoService.Get()?.type == UserType.normal);
        // The account the server holds for the current token must be bound to the Facebook user id
        // and must be the signed-in user.
        var account = Server.State.UserOf(Facade.AuthService.GetToken());
        Assert.Equal(Facebook.Unity.AccessToken.CurrentAccessToken.UserId, account.BindId);
        Assert.Equal(account.Id, Facade.UserInfoService.Get().id);
        screen.onLogoutClicked();
        Assert.False(Facebook.Unity.FB.IsLoggedIn);
        UnityEngine.Object.Destroy(screen.gameObject);
    }
}
