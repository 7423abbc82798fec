/*
 * Boots the game once through GameServerFixture, then opens windows through WindowManager and
 * checks what they carry and show. The first test walks every named window and uses reflection to
 * require its serialized engine-object fields and the components its code reads. The other tests
 * each drive one window or list: they change saved data through the Facade services, step the
 * engine, assert on active flags and texts, then restore the data and clear windows in finally.
 * The game state is one per process, so each test leaves it as it found it. Pieces that normally
 * come from a scene are built by hand with Child.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using EvroVan.AdSDK.Facebook;
using EvroVan.Manager;
using EvroVan.UI.Cat;
using EvroVan.UI.Game;
using EvroVan.UI.Game.GameOverAdReward;
using EvroVan.UI.Game.GameOverLuckyTime;
using EvroVan.UI.Home;
using EvroVan.UI.Home.Windows;
using EvroVan.UI.Pk;
using EvroVan.UI.RankList;
using EvroVan.UI.Rule;
using EvroVan.UI.Setting;
using EvroVan.UI.Controller;
using EvroVan.UI.SongList.Item;
using EvroVan.UI.Skin;
using Elvinex.Util;
using EvroVan.Enumeration;
using EvroVan.Model;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static EvroVan.Common.Constant;

public class WindowsTests
{
    // Every window the code shows by name, with the class its code casts it to.
    static readonly (string name, Type type)[] Windows =
    {
        ("AdRewardPage", typeof(GameOverAdRewardUI)), ("CatDetailWindow", typeof(CatDetailWindow)),
        ("CatRandomWindow", typeof(CatRandomWindow)), ("CoinUnlockPage", typeof(UnlockSongPage)),
        ("CommonTip", typeof(CommonTip)), ("FacebookNativeAd", typeof(FacebookNativeAd)),
        ("FightDescriptionPage", typeof(FightDescriptionPage)), ("FirstTimeGameOverUIPage", typeof(FirstTimeGameOverPage)),
        ("GameFirstTimePage", typeof(FirstTimeGamePage)), ("GameOverUI", typeof(GameOverUI)),
        ("GetCatFood", typeof(GetCatFood)), ("GetCoins", typeof(GetCoins)), ("GetPower", typeof(GetPower)),
        ("LanguageWindow", typeof(LanguageWindow)), ("LevelUnlockPage", typeof(LevelUnlockPage)),
        ("LuckyTimeUI", typeof(LuckyTimeUI)), ("PkGameOverPage", typeof(PkGameOverPage)),
        ("PkPreparePlayUI", typeof(PkPreparePlayUi)), ("PkPrepareRoomPage", typeof(PkRoomPage)),
        ("PKPrepareRoomPage", typeof(PkRoomPage)), ("PreparePlayUI", typeof(PreparePlayUI)),
        ("RankListPage", typeof(RankListPage)), ("ResumePlayUI", typeof(ResumePlayUI)), ("ReviveUI", typeof(ReviveUI)),
        ("SeasonRewardWindow", typeof(SeasonRewardWindow)), ("SettingPage", typeof(Setting)),
        ("ShowSongNamePage", typeof(ShowSongNamePage)), ("Sign", typeof(Sign)), ("SignOutWindow", typeof(SignOutWindow)),
    };

    // GameObject fields (or each row of a GameObject[] field) whose component, or whose child's at a path, the code reads.
    static readonly (string window, string field, string path, Type component)[] Carried =
    {
        ("CatDetailWindow", "useBtn", "", typeof(Text)), ("CatDetailWindow", "MusicTrain", "", typeof(Text)),
        ("CatDetailWindow", "catPreview", "", typeof(Image)), ("SettingPage", "starCount", "", typeof(Text)),
        ("SettingPage", "showPlayFX", "Value", typeof(Text)), ("SettingPage", "versionInfo", "", typeof(Text)),
        ("SignOutWindow", "sureBtn", "", typeof(Text)), ("SeasonRewardWindow", "sureBtn", "", typeof(Text)),
        ("PkPrepareRoomPage", "vsImageGameObject", "", typeof(Image)), ("PkPrepareRoomPage", "playerItem", "BorderImg/Mask/HeadImg", typeof(Image)),
        ("PkPrepareRoomPage", "playerItem", "LvName", typeof(Text)), ("PkGameOverPage", "rankingItem", "ScoreText", typeof(Text)),
        ("AdRewardPage", "rewardItemPrefab", "", typeof(GameOverAdRewardItem)), ("FightDescriptionPage", "lvTemplate", "", typeof(LvTemplate)),
        ("LevelUnlockPage", "songItemPrefab", "", typeof(SongItemRender)),
    };

    [Fact]
    public void EveryWindowOpensFromItsViewWithWhatItsCodeUses()
    {
        var viewErrors = new List<string>();
        // Only Error logs starting with "View" count here. Subscribing before BootGame also
        // catches errors raised during the start.
        Application.LogCallback onLog = (msg, stack, type) => { if (type == LogType.Error && msg.StartsWith("View")) viewErrors.Add(msg); };
        Application.logMessageReceived += onLog;
        try
        {
            GameServerFixture.BootGame();
            // The condition needs inited, a live WindowManager and no scene loading, with 10f as
            // the time argument. The assertion below reports the case where the wait ended without
            // a WindowManager.
            Engine.Run(() => GameManager.inited && WindowManager.instance && !WindowManager.instance.isSceneLoading, 10f);
            Assert.True(WindowManager.instance, "the start made no WindowManager");

            foreach (var (name, type) in Windows)
            {
                var window = WindowManager.Show(name);
                // The type must match exactly, so a subclass fails. Both PkPrepareRoomPage and
                // PKPrepareRoomPage are expected to open a PkRoomPage.
                Assert.True(window != null && window.GetType() == type, name + " does not carry " + type.Name);
                foreach (var f in SerializedObjectFields(type))
                {
                    var value = f.GetValue(window);
                    // An array must be non-empty, and each element must be a live engine object.
                    // For example, three elements with one destroyed fail. Unity's bool conversion
                    // makes a destroyed but non-null object count as unset.
                    Assert.True(value is Array a ? a.Length > 0 && a.Cast<object>().All(e => e is UnityEngine.Object o && o) : value is UnityEngine.Object o && o,
                        $"{name}.{f.Name} is not set");
                }
                foreach (var (_, field, path, component) in Carried.Where(c => c.window == name))
                {
                    // GetField with no flags finds only public fields, so every Carried field must
                    // be public.
                    var value = type.GetField(field).GetValue(window);
                    // A single GameObject is wrapped so that arrays and single fields take one
                    // path. An empty path checks the object itself. A path that Find cannot
                    // resolve gives null, and the ?. turns that into a failed assertion instead of
                    // an exception.
                    foreach (var go in value as GameObject[] ?? new[] { (GameObject)value })
                        Assert.True((path == "" ? go.transform : go.transform.Find(path))?.GetComponent(component), $"{name}.{field} lacks {path} {component.Name}");
                }
            }
            var rankList = (RankListPage)WindowManager.Show("RankListPage");
            // The season switch bar must have exactly two buttons.
            Assert.True(rankList.rankListView.content && rankList.seasonSwitchBar.buttons.Count == 2);
            Assert.IsType<Tip>(WindowManager.ShowTip("Saved"));
            Assert.True(WindowManager.ShowLoading());
            foreach (var id in Enumerable.Range(1, 6))
                Assert.True(ThemeManager.getThemeByID(id).id == id && ThemeManager.getThemeByID(id).PlayBackground.GetComponent<ThemeBase>());
            Assert.True(CatManager.CurrentCat.HomeCat.GetComponent<HomeCatBase>());
            // View errors are checked last, so that logs from every window shown above are
            // included.
            Assert.Empty(viewErrors);
        }
        finally
        {
            Application.logMessageReceived -= onLog;
            WindowManager.ClearAllWindows(false); // the tests after this one meet no window of this one
            // The loading shown at the loading check is hidden as well. The step lets deferred
            // destruction finish before the next test.
            WindowManager.HideLoading();
            Engine.Step();
        }
    }

    [Fact]
    public void GuestSettingsOfferLoginAndTheTenthPressShowsTheTestButtons()
    {
        GameServerFixture.BootGame();
        var me = Facade.UserInfoService.Get();
        // A logged-in user is cleared so the page shows its guest state, and finally saves that
        // user back. With no user at all, both branches are skipped.
        if (me?.type == UserType.normal)
            Facade.UserInfoService.clearUserInfo(); // as a guest sees the page
        var page = (Setting)WindowManager.Show("SettingPage");
        try
        {
            Engine.Step();
            Assert.True(page.loginBtn.activeSelf && !page.logoutBtn.activeSelf && !page.nicknameText.gameObject.activeSelf);
            var testButtons = new[] { page.showPlayCat, page.showPlayFX, page.adResolve, page.clearUserData, page.addCatFood, page.addCoin, page.addLife, page.addStar };
            // Nine presses of VersionInfo must leave every test button hidden. The tenth press,
            // below, must show all of them.
            for (int i = 0; i < 9; i++)
                GameServerFixture.Press(page, "VersionInfo");
            Assert.DoesNotContain(testButtons, b => b.activeSelf);
            GameServerFixture.Press(page, "VersionInfo");
            Assert.All(testButtons, b => Assert.True(b.activeSelf));
        }
        finally
        {
            if (me?.type == UserType.normal)
                Facade.UserInfoService.SaveUserInfo(me);
            page.Remove();
        }
    }

    [Fact]
    public void ALanguagePickedInTheLanguageWindowRenamesSongsAndCats()
    {
        GameServerFixture.BootGame();
        // The song and cat objects are kept and read again after the language changes. Their
        // showName must follow the current language, so the same objects yield new names.
        var (language, song, cat) = (Facade.UserService.Get().language, Facade.SongService.GetSongVoBySongId(10001), Facade.CatService.ListAllCatVo()[0]);
        var (songName, catName) = (song.showName, cat.showName);
        var window = WindowManager.Show("LanguageWindow");
        Engine.Step();
        // Finds the item whose code text equals the given code. Single throws if no item or more
        // than one item has it.
        LanguageItem Item(string code) => window.GetComponentsInChildren<LanguageItem>().Single(i => i.code.GetComponent<Text>().text == code);
        try
        {
            Assert.Equal(Language.AllLanguageList.Count, window.GetComponentsInChildren<LanguageItem>().Length);
            // Picks a language other than the current one: en when the current one is zh-CN, and
            // zh-CN otherwise.
            Item(language == "zh-CN" ? "en" : "zh-CN").GetComponent<Button>().onClick.Invoke();
            Assert.True(song.showName != songName && cat.showName != catName, $"{song.showName}, {cat.showName}");
        }
        finally
        {
            // Clicking the original language's item restores it even if an assertion failed. The
            // check after finally then requires the old names to come back.
            Item(language).GetComponent<Button>().onClick.Invoke();
            window.Remove();
        }
        Assert.Equal((songName, catName), (song.showName, cat.showName));
    }

    [Fact]
    public void GameOverAndReviveShowTheStarsOfTheGame()
    {
        GameServerFixture.BootGame();
        var over = (GameOverUI)WindowManager.Show("GameOverUI");
        over.updateData(Facade.SongService.GetSongVoBySongId(10001), 100, 2, 10);
        var revive = (ReviveUI)WindowManager.Show("ReviveUI");
        revive.setData(10001, int.MaxValue, 2, new int[5]);
        // No condition is passed, only the 5f time argument, so both windows get that time before
        // their stars are read.
        Engine.Run(null, 5f, false);
        Assert.Equal(2, over.lightStars.Count(s => s.gameObject.activeSelf));
        // Only the third of the five star tips may be active, matching the 2 passed to setData.
        Assert.Equal(new[] { false, false, true, false, false }, revive.starTips.Select(t => t.gameObject.activeSelf));
        Assert.Equal(3, revive.nextStarTipsImageGroup.Count(s => s.gameObject.activeSelf));
        WindowManager.ClearAllWindows(false);
        // Unity destroys objects at the end of a frame, so the step lets the cleared windows go
        // before the next test.
        Engine.Step();
    }

    [Fact]
    public void PrepareWindowsCallBackOnceTheyHaveFadedIn()
    {
        GameServerFixture.BootGame();
        var (prepare, pkPrepare) = ((PreparePlayUI)WindowManager.Show("PreparePlayUI"), (PkPreparePlayUi)WindowManager.Show("PkPreparePlayUI"));
        bool preparedIn = false, pkPreparedIn = false;
        prepare.transIn(() => preparedIn = true);
        pkPrepare.transIn(() => pkPreparedIn = true);
        // Both transIn callbacks must have run within the 1.5f time argument.
        Engine.Run(null, 1.5f, false);
        Assert.True(preparedIn && pkPreparedIn, $"{preparedIn} {pkPreparedIn}");
        WindowManager.ClearAllWindows(false);
        Engine.Step();
    }

    // What a window's code switches on only later is off when it opens: markers of days not reached, the ad at full
    // energy, loading buttons, the gift box's ad and close buttons before it opens, the PK room's counter; ReviveUI shows the points left.
    [Fact]
    public void WindowsShowOnlyWhatTheirCodeHasSwitchedOn()
    {
        GameServerFixture.BootGame();
        var (checkIn, life, records) = (Facade.CheckInService.Get(), Facade.UserService.Get().life, Facade.UserSongRecordService.MapAllUserSongRecord());
        try
        {
            // Saves a last check-in just after the start of yesterday with three days claimed. The
            // expected row below has days 1 to 3 signed and day 4 claimable today with its light
            // on.
            Facade.CheckInService.SaveCheckIn(new CheckIn { lastCheckInTimestamp = TimeUtil.GetDayMinTimestampByOffsetDay(-1) + 1000, totalCheckInCount = 3 });
            var sign = (Sign)WindowManager.Show("Sign");
            // Raises life to one above MaxEnergy. For example, a life of 3 with a maximum of 5
            // adds 3, giving 6, so GetPower must show full and offer no video button.
            Facade.UserService.IncreaseLife(GameConfig.MaxEnergy + 1 - life);
            var power = (GetPower)WindowManager.Show("GetPower");
            // Copies all records and sets song 10001 to a score of 1000. ReviveUI given 871 then
            // shows 1000 − 871 = 129 points left.
            Facade.UserSongRecordService.SaveAll(new Dictionary<int, UserSongRecord>(records) { [10001] = new UserSongRecord { songId = 10001, score = 1000 } });
            var revive = (ReviveUI)WindowManager.Show("ReviveUI");
            revive.setData(10001, 871, 2, new int[5]);
            var over = (GameOverUI)WindowManager.Show("GameOverUI");
            // With haveShowLuckTimeUI set, both the video button and its loading button must stay
            // off.
            over.updateData(Facade.SongService.GetSongVoBySongId(10001), 100, 2, 10, haveShowLuckTimeUI: true);
            var box = (GameOverAdRewardUI)WindowManager.Show("AdRewardPage");
            box.SetData(1);
            var room = (PkRoomPage)WindowManager.Show("PkPrepareRoomPage");
            Engine.Step();

            // activeInHierarchy is used, so a marker under an inactive parent also counts as off.
            string Mark(GameObject on, char c) => on.activeInHierarchy ? c.ToString() : "-";
            Assert.Equal("S-- S-- S-- -IL --- --- ---", string.Join(" ", sign.signItems.Select(d => Mark(d.signed, 'S') + Mark(d.signin, 'I') + Mark(d.sunlight, 'L'))));
            Assert.True(power.full.activeInHierarchy && !power.transform.GetComponentsInChildren<Button>().Any(b => b.name == "VideoBtn"));
            Assert.False(revive.reviveLoadingButton.gameObject.activeInHierarchy);
            Assert.True(revive.panlText.gameObject.activeInHierarchy && revive.panlText.text == "129", revive.panlText.text);
            var shown = revive.GetComponentsInChildren<Text>().Select(t => t.text).ToList();
            // No text may keep a [$1] placeholder or show any of the NewRecordTip1 to
            // NewRecordTip5 texts.
            Assert.DoesNotContain(shown, t => t.Contains("[$1]") || Enumerable.Range(1, 5).Any(i => t == Facade.LanguageService.GetBaseShowName("NewRecordTip" + i)));
            Assert.False(over.videoButton.gameObject.activeInHierarchy || over.videoLoadingBtn.gameObject.activeInHierarchy);
            Assert.False(box.closeBtn.gameObject.activeInHierarchy || box.getAdRewardBtn.gameObject.activeInHierarchy || box.doubleBoxTextGObj.activeInHierarchy);
            Assert.False(room.timeCounter.gameObject.activeInHierarchy);
        }
        finally
        {
            Facade.CheckInService.SaveCheckIn(checkIn);
            // Adds the difference back. For example, 6 now and 3 before adds −3.
            Facade.UserService.IncreaseLife(life - Facade.UserService.Get().life);
            Facade.UserSongRecordService.SaveAll(records);
            WindowManager.ClearAllWindows(false);
            Engine.Step();
        }
    }

    [Fact]
    public void ALaterSignInDayCannotBeClaimedToday()
    {
        GameServerFixture.BootGame();
        var saved = Facade.CheckInService.Get();
        // A count of 7 with yesterday claimed makes the first item today's, and the second a later
        // day.
        Facade.CheckInService.SaveCheckIn(new CheckIn { lastCheckInTimestamp = TimeUtil.GetDayMinTimestampByOffsetDay(-1) + 1000, totalCheckInCount = 7 });
        var sign = (Sign)WindowManager.Show("Sign");
        try
        {
            Engine.Step();
            var (today, later) = (sign.signItems[0].GetComponent<Button>(), sign.signItems[1].GetComponent<Button>());
            Assert.True(today.interactable && !later.interactable);
            // Clicking the later day directly must neither check in today nor change the count.
            later.OnPointerClick(new PointerEventData(null));
            Assert.False(Facade.CheckInService.IsCheckIn());
            Assert.Equal(7, Facade.CheckInService.Get().totalCheckInCount);
        }
        finally
        {
            Facade.CheckInService.SaveCheckIn(saved);
            sign.Remove();
        }
    }

    // The skin shop lives in a scene: the test does the scene's part (the scroll view and its two prefabs).
    [Fact]
    public void SkinShopListsTheGamesThemesAndBuysOneFromItsItem()
    {
        GameServerFixture.BootGame();
        var canvas = new GameObject("Canvas", typeof(Canvas));
        // The Prefabs holder is inactive, so the template item and congratulation don't run their
        // own Awake or Start as live objects.
        var prefabs = Child(canvas, "Prefabs", false);
        var item = Child(prefabs, "ThemeItem").AddComponent<ThemeItem>();
        (item.previewImage, item.buyBtn, item.useBtn, item.usingBtn, item.getBtn) =
            (Child(item.gameObject, "Preview"), Child(item.gameObject, "Buy"), Child(item.gameObject, "Use"), Child(item.gameObject, "Using"), Child(item.gameObject, "Get"));
        item.previewImage.AddComponent<Image>();
        Child(item.buyBtn, "Text").AddComponent<Text>();
        var congratulation = Child(prefabs, "Congratulation").AddComponent<CongratulationToGetNewSkin>();
        (congratulation.bgLight, congratulation.okBtn, congratulation.themeImg) = (Child(congratulation.gameObject, "Light").AddComponent<Image>(),
            Child(congratulation.gameObject, "Ok").AddComponent<Button>(), Child(congratulation.gameObject, "Theme").AddComponent<Image>());
        item.getNewThemePrefab = congratulation.gameObject;
        var shop = Child(canvas, "ThemeScrollView").AddComponent<ThemeScrollViewCtrl>();
        (shop.content, shop.ThemeItemPrefab) = (Child(shop.gameObject, "Content"), item.gameObject);
        var (using0, coins0) = (Facade.UserService.Get().themeId, Facade.UserService.Get().coin);
        try
        {
            // The first step lets the shop build its rows from the template into content.
            Engine.Step();
            var rows = shop.content.GetComponentsInChildren<ThemeItem>();
            // The rows must follow the order of ThemeManager's themes.
            Assert.Equal(ThemeManager.instance.themes.Select(t => t.id), rows.Select(r => r.getThemeItemId(r)));
            // Takes the first priced theme the user does not own yet.
            var theme = Facade.ThemeService.ListThemes().First(t => t.price > 0 && !Facade.ItemOwnService.IsItemOwned(t.id, ItemType.Theme));
            var row = rows.Single(r => r.getThemeItemId(r) == theme.id);
            Assert.Equal(ThemeBtnState.Buy, row.getThemeItemType(row));
            Assert.Equal(theme.price.ToString(), row.buyBtn.GetComponentInChildren<Text>().text);

            int askedForCoins = 0;
            UnityEngine.Events.UnityAction onCoinNotEnough = () => askedForCoins++;
            Home.onCoinNotEnough.AddListener(onCoinNotEnough);
            // Sets coins to one below the price. For example, a price of 500 with 120 coins adds
            // 379, giving 499, so the buy must fire onCoinNotEnough once and leave the theme
            // unowned.
            Facade.UserService.IncreaseCoin(theme.price - 1 - Facade.UserService.Get().coin);
            row.buyBtnOnClick();
            Home.onCoinNotEnough.RemoveListener(onCoinNotEnough);
            Assert.True(askedForCoins == 1 && !Facade.ItemOwnService.IsItemOwned(theme.id, ItemType.Theme));
            Facade.UserService.IncreaseCoin(1); // exactly the price
            row.buyBtnOnClick();
            Assert.True(Facade.ItemOwnService.IsItemOwned(theme.id, ItemType.Theme));
            // Buying at exactly the price must leave 0 coins, switch the row to Use and create one
            // congratulation under the canvas.
            Assert.Equal(0, Facade.UserService.Get().coin);
            Assert.True(row.getThemeItemType(row) == ThemeBtnState.Use && row.useBtn.activeSelf && !row.buyBtn.activeSelf);
            Assert.Single(canvas.GetComponentsInChildren<CongratulationToGetNewSkin>());
            row.useBtnOnClick();
            Assert.Equal(theme.id, Facade.UserService.Get().themeId);
        }
        finally
        {
            Facade.UserService.SetThemeId(using0);
            // Restores the coins by adding the difference. Destroying the canvas removes the rows
            // and the congratulation.
            Facade.UserService.IncreaseCoin(coins0 - Facade.UserService.Get().coin);
            UnityEngine.Object.Destroy(canvas);
            Engine.Step();
        }
    }

    // The PK home lives in the Home scene: the test does the scene's part (the page and its texts and buttons).
    [Fact]
    public void PkHomeShowsTheSeasonOnceItLoadsAndEndsEachMatchWait()
    {
        GameServerFixture.BootGame();
        ((EvroVan.Service.Impl.SeasonServiceImpl)Facade.SeasonService).Init(); // no season from the server yet, as at a start
        var go = new GameObject("PkHomePage");
        // The object is inactive while its component is added and filled, so the page's Awake and
        // OnEnable only run once every field is set.
        go.SetActive(false);
        var page = go.AddComponent<PkHomePage>();
        foreach (var f in typeof(PkHomePage).GetFields().Where(f => typeof(Component).IsAssignableFrom(f.FieldType)))
            f.SetValue(page, Child(go, f.Name).AddComponent(f.FieldType));
        var life = Facade.UserService.Get().life;
        try
        {
            go.SetActive(true);
            Engine.Step();
            GameServerFixture.RunUntil(() => page.seasonText.gameObject.activeSelf);
            // The season text must name the current season's id and keep no unreplaced [$
            // placeholder.
            Assert.True(page.seasonText.text.Contains(Facade.SeasonService.CurrentSeason().id.ToString()) && !page.seasonText.text.Contains("[$"), page.seasonText.text);

            page.ShowLoading(); // a first match attempt gets its room...
            EvroVan.Common.Event.PkEvent.enterRoom.Invoke();
            var loading = WindowManager.ShowLoading();
            page.ShowLoading(); // ...a second one gets no answer
            Engine.Run(null, 7.5f, false);
            // The loading object is read with Unity's bool conversion, so it must have been
            // destroyed by the time the wait ends.
            Assert.False(loading, "the loading stays after the match wait ended");
        }
        finally
        {
            // Restores life by adding the difference.
            Facade.UserService.IncreaseLife(life - Facade.UserService.Get().life);
            UnityEngine.Object.Destroy(go);
            WindowManager.HideLoading();
            WindowManager.ClearAllWindows(false);
            Engine.Step();
        }
    }

    // The skin and cat lists live in scenes: the test makes a cat of the skin list and the cat list, then lets them go.
    [Fact]
    public void CatListsThatAreGoneNoLongerFollowTheGamesEvents()
    {
        GameServerFixture.BootGame();
        var errors = new List<string>();
        // Only exceptions are collected, and only after the lists are destroyed, so errors raised
        // while building them are ignored.
        Application.LogCallback onLog = (msg, stack, type) => { if (type == LogType.Exception) errors.Add(msg); };
        var (cats, inUse) = (CatManager.getCatList(), Facade.UserService.Get().catId);
        var item = new GameObject("CatItem").AddComponent<CatItem>();
        foreach (var f in typeof(CatItem).GetFields())
            f.SetValue(item, Child(item.gameObject, f.Name));
        item.CatName.AddComponent<Text>();
        item.PreviewImage.AddComponent<Image>();
        // The item shows a cat that is not in use, so setting the cat in use later changes state
        // that the item listened to.
        item.UpdateData(cats.First(c => c.cat.id != inUse), cats.Select(c => c.cat.id).ToList(), new Dictionary<int, ItemOwn>());
        var list = new GameObject("CatList", typeof(RectTransform)).AddComponent<CatListScrollView>();
        (list.content, list.catListItemPrefab) = (Child(list.gameObject, "Content").AddComponent<RectTransform>(), Child(list.gameObject, "Row", false));
        Engine.Step();
        // Copies the rows the list built in its first step so they can be compared after the
        // events.
        var rows = list.dataList.ToList();
        UnityEngine.Object.Destroy(item.gameObject);
        UnityEngine.Object.Destroy(list.gameObject);
        // The step completes the deferred destruction before any event is raised.
        Engine.Step();
        Application.logMessageReceived += onLog;
        try
        {
            CatManager.setCat(inUse);
            EvroVan.Common.Event.BackupEvent.onUserCatsChange.Invoke();
            Assert.Empty(errors);
            // The destroyed list's data must be unchanged by the events.
            Assert.Equal(rows, list.dataList);
        }
        finally { Application.logMessageReceived -= onLog; }
    }

    static GameObject Child(GameObject parent, string name, bool active = true)
    {
        // Creates a child with the given active flag. An inactive child's components don't run
        // Awake until it or a parent becomes active.
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform);
        go.SetActive(active);
        return go;
    }

    // Serialized fields holding engine objects (or arrays of them), as Unity's serializer sees them.
    static IEnumerable<FieldInfo> SerializedObjectFields(Type type) =>
        type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
            .Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsDefined(typeof(HideInInspector)))
            .Where(f => typeof(UnityEngine.Object).IsAssignableFrom(f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType));
}
