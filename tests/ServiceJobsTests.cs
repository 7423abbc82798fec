// The service jobs through Facade's services and the windows they go through. State is shared by the
// whole test run: each test reads what it finds, acts, and compares.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Elvinex.BeanContainer;
using Elvinex.UI;
using Elvinex.Util;
using EvroVan.Common.Event;
using EvroVan.Enumeration;
using EvroVan.Enumeration.Resource;
using EvroVan.Manager;
using EvroVan.Manager.Resource;
using EvroVan.Model;
using EvroVan.Service;
using EvroVan.Service.Common;
using EvroVan.Service.Impl;
using EvroVan.UI.Cat;
using EvroVan.UI.Cat.Item;
using EvroVan.UI.Home;
using EvroVan.UI.Home.Windows;
using EvroVan.UI.Rule;
using EvroVan.VO;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;
using static EvroVan.Common.Constant;
using Object = UnityEngine.Object;

/// <summary>
/// Each test works on the game state booted by the fixture and reads what is there before acting.
/// Where a test changes shared choices or files (cat or theme in use, language, saved data,
/// configs), a finally block puts them back. Coins, stars and owned items it gains stay for later
/// tests.
/// </summary>
public class ServiceJobsTests
{
    /// <summary>
    /// xUnit builds a new instance for every test, so this boot call runs before each one.
    /// </summary>
    public ServiceJobsTests() => GameServerFixture.BootGame();

    /// <summary>
    /// These shorthands re-read the service or user on every access, so a value taken after a call
    /// reflects that call's effect.
    /// </summary>
    static IUserService Users => Facade.UserService;
    static ICatService Cats => Facade.CatService;
    static ISongService Songs => Facade.SongService;
    static IBuyService Shop => Facade.BuyService;
    static User Player => Users.Get();
    static int Coins => Player.coin;
    static long Now => TimeUtil.GetTimeStampNow();
    /// <summary>
    /// One thousand units past the start of the previous day, so the stamp falls inside yesterday
    /// rather than on the day boundary.
    /// </summary>
    static long Yesterday => TimeUtil.GetDayMinTimestampByOffsetDay(-1) + 1000;
    static bool Owns(int id, ItemType type) => Facade.ItemOwnService.IsItemOwned(id, type);

    /// <summary>
    /// Makes a child GameObject under the parent and gives it a T, so the scenes below can be built
    /// field by field without a scene asset.
    /// </summary>
    static T Part<T>(Component parent, string name) where T : Component
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform);
        return go.AddComponent<T>();
    }

    // The part of the Home scene the windows fly rewards to: the counters' icons and the reward button.
    static Home HomeScene()
    {
        // Home is disabled at once, so only the objects wired below are present for the windows to
        // reach.
        var home = new GameObject("Home").AddComponent<Home>();
        home.enabled = false; // Home's own start chain is not under test here
        home.coinIcon = Part<Image>(home, "CoinIcon");
        home.catFoodIcon = Part<Image>(home, "CatFoodIcon");
        home.mask = new GameObject("Mask");
        home.mask.transform.SetParent(home.transform);
        var reward = Part<HomeRewardButton>(home, "RewardButton");
        // The reward button's object also carries a Button alongside the HomeRewardButton.
        reward.gameObject.AddComponent<Button>();
        reward.canWatchCount = Part<Text>(reward, "Count");
        reward.reward = Part<Text>(reward, "Reward");
        reward.coins = Part<ParticleFlyToTarget>(reward, "Coins");
        // One engine step runs before the scene is handed back, so later calls find the new
        // objects after a step has passed.
        Engine.Step();
        return home;
    }

    static void Leave(Home home)
    {
        // Unity's Destroy takes effect only after the current frame, so the step that follows lets
        // the Home really go before the next test builds its own.
        Object.Destroy(home.gameObject);
        Engine.Step();
    }

    // Plays songs (the game-over path) until the player holds the given stars; gives the coins they paid.
    static int EarnStars(int target)
    {
        // Coins returned by each play are summed and handed back, so callers can separate them
        // from reward coins.
        int paid = 0;
        // The ids are copied to a list before any play changes the records.
        foreach (int id in Songs.ListAllSongVo().Select(s => s.id).ToList())
        {
            var record = Facade.UserSongRecordService.GetBySongId(id);
            // A song gets the player's star shortfall on top of its own stars, capped at five.
            // Player.star is re-read on every pass, so once the target is met each later song gets
            // now == old and is skipped. Example: target 12, player at 10, record with 3 stars
            // gives min(5, 3 + 12 - 10) = 5.
            int old = record?.star ?? 0, now = Math.Min(5, old + target - Player.star);
            // Plays only raise stars here. A target below the current total never lowers them, and
            // the assertion then fails.
            if (now > old)
                paid += Facade.PlaySongLogService.Play(id, (record?.score ?? 0) + 1, now);
        }
        // Asserts here because the songs' five-star caps can leave the target unreachable.
        Assert.Equal(target, Player.star);
        return paid;
    }

    static void LastCheckInYesterday()
    {
        // Counts are kept from the current record and only the last timestamp is moved into
        // yesterday. Today therefore reads as not yet checked in, while the run of days continues.
        var last = Facade.CheckInService.Get();
        Facade.CheckInService.SaveCheckIn(new CheckIn
            { lastCheckInTimestamp = Yesterday, continueCheckInCount = last.continueCheckInCount, totalCheckInCount = last.totalCheckInCount });
    }

    [Fact]
    public void SignWindowClaimsTodaysCheckInRewardOnceThenCloses()
    {
        LastCheckInYesterday();
        // The reward row for today is the total count modulo the table length. Example: 9 past
        // check-ins and a 7-day table give day 2, so rows 0 and 1 must show as signed.
        int total = Facade.CheckInService.Get().totalCheckInCount, day = total % GameConfig.CheckInReward.Length;
        var home = HomeScene();
        try
        {
            var sign = (Sign)WindowManager.Show("Sign", 0.8f);
            Engine.Step();
            var today = sign.signItems[day];
            Assert.True(today.signin.activeSelf && !today.signed.activeSelf);
            // Every row before today's must already show as signed.
            Assert.All(sign.signItems.Take(day), item => Assert.True(item.signed.activeSelf));

            int coins = Coins;
            // The row is pressed twice. The coin check below expects a single reward, so the
            // second press must pay nothing and must not count again.
            today.GetComponent<Button>().onClick.Invoke();
            today.GetComponent<Button>().onClick.Invoke();
            Assert.Equal(coins + GameConfig.CheckInReward[day], Coins);
            Assert.Equal(total + 1, Facade.CheckInService.Get().totalCheckInCount);
            Assert.True(Facade.CheckInService.IsCheckIn() && today.signed.activeSelf);

            // Unity's overloaded bool turns false once an object is destroyed, so this waits until
            // the window has closed itself after the coin flight.
            Engine.Run(() => !sign, 10, false);
            Assert.False(sign, "the window stays after the coins flew");
            // The static coin count kept by Home must match the player's coins once the flight has
            // landed.
            Assert.Equal(Coins, Home.lastCoinCount);
        }
        finally { Leave(home); }
    }

    // Shows the window, presses its ad button and waits for the rewarded ad to pay into the counter.
    static T WatchAdIn<T>(string name, Action<T> press, Func<int> counter, int pay) where T : WindowBase
    {
        var window = (T)WindowManager.Show(name, 0.8f);
        Engine.Step();
        int before = counter();
        press(window);
        // The rewarded ad pays later than the press, so the fixture runs until the counter moves
        // or the limit is reached. The exact amount is asserted after.
        GameServerFixture.RunUntil(() => counter() != before, 20);
        Assert.Equal(before + pay, counter());
        return window;
    }

    /// <summary>
    /// Picks the reward for the number of ads already watched, holding at the last entry once the
    /// table runs out. Example: steps {10, 20, 30} with 5 watched uses index 2 and pays 30.
    /// </summary>
    static int Pay(int[] steps, int watched) => steps[Math.Min(watched, steps.Length - 1)];

    [Fact]
    public void AdWindowsPayCoinsLifeAndCatFoodAfterTheRewardedAd()
    {
        var home = HomeScene();
        try
        {
            var coin = Facade.CoinService.Get();
            int chances = coin.ownedWatchAdCount;
            // The pay is taken from the watch count read before this ad, so the table entry is the
            // one for this watch.
            var getCoins = WatchAdIn<GetCoins>("GetCoins", w => GameServerFixture.Press(w, "VideoBtn"), () => Coins, Pay(GameConfig.WatchCoinAdReward, coin.watchAdCount));
            // The Home reward button's counter must drop by the chance this ad used.
            Assert.Equal((chances - 1).ToString(), home.GetComponentInChildren<HomeRewardButton>().canWatchCount.text);

            // Life is set so one ad lands exactly on the maximum. Example: max 30, ad gives 5,
            // life 12 means IncreaseLife(13), then 25, then 30 after the ad.
            Users.IncreaseLife(GameConfig.MaxEnergy - GameConfig.WatchEnergyAdRecover - Player.life); // the ad is offered below full energy
            var getPower = WatchAdIn<GetPower>("GetPower", w => GameServerFixture.Press(w, "NotFull/VideoBtn"), () => Player.life, GameConfig.WatchEnergyAdRecover);
            // The heart text shows life over the maximum, for example "30/30".
            Assert.Equal(Player.life + "/" + GameConfig.MaxEnergy, getPower.heartText.text);

            var food = Facade.CatFoodService.Get();
            chances = food.ownedWatchAdCount;
            var getCatFood = WatchAdIn<GetCatFood>("GetCatFood", w => GameServerFixture.Press(w, "VideoBtn"), () => Player.catFood, Pay(GameConfig.WatchCatFoodAdReward, food.watchAdCount));
            Assert.Equal((chances - 1).ToString(), getCatFood.timesText.text);
            // The three windows are closed only after all ads, so each stays open while its own
            // reward is checked.
            foreach (var w in new WindowBase[] { getCoins, getPower, getCatFood })
                GameServerFixture.Press(w, "CloseBtn");
            Engine.Run(() => !getCoins && !getPower && !getCatFood, 5, false);
        }
        finally { Leave(home); }
    }

    [Fact]
    public void WatchAdChancesRunOutAndOneComesBackPerRecoveryTime()
    {
        var service = Facade.CoinService;
        var saved = service.Get();
        // A coin record with no chances left, nine ads watched and the last recovery set the given
        // time in the past. Only that time differs between the cases below.
        Coin Spent(long sinceRecover) => new Coin
            { ownedWatchAdCount = 0, watchAdCount = 9, lastRecoverTimestamp = Now - sinceRecover, lastRefreshTimestamp = Now };
        try
        {
            service.SaveCoin(Spent(1000));
            int coins = Coins;
            // With no chance owned the reward is refused and the coins stay as they were.
            Assert.False(service.AddWatchAdReward());
            Assert.Equal(coins, Coins);
            // One and a half recovery periods bring back exactly one chance. The unfinished half
            // period counts for nothing.
            service.SaveCoin(Spent(GameConfig.WatchCoinAdRecoveryTime * 3 / 2));
            Assert.Equal(1, service.Get().ownedWatchAdCount);
            Assert.True(service.AddWatchAdReward());
            // Nine watched ads put the pay at the table's last entry, as the test expects.
            Assert.Equal(coins + GameConfig.WatchCoinAdReward.Last(), Coins);
            // The product is taken as a long. Ten periods would give ten chances, but the count
            // stops at the reward table's length.
            service.SaveCoin(Spent(GameConfig.WatchCoinAdRecoveryTime * 10L)); // never more than a day's chances
            Assert.Equal(GameConfig.WatchCoinAdReward.Length, service.Get().ownedWatchAdCount);
        }
        finally { service.SaveCoin(saved); }
    }

    [Fact]
    public void SongListJoinsEverySongWithItsRecordOwnershipFavouriteAlbumsAndHotSongs()
    {
        var designs = Facade.SongDesignService.MapAll();
        var songs = Songs.ListAllSongVo();
        // Both sides are sorted, so only the set of ids is compared and not the order the list
        // comes in.
        Assert.Equal(designs.Keys.OrderBy(id => id), songs.Select(s => s.id).OrderBy(id => id));
        foreach (var song in songs)
        {
            var design = designs[song.id];
            // Level, price and type are copied from the design into each song VO.
            Assert.Equal((design.level, design.price, design.type), (song.level, song.price, song.type));
            Assert.Equal(Owns(song.id, ItemType.Song), song.isOwned);
            Assert.Equal(Facade.FavoriteSongService.MapMyFavoriteSong().ContainsKey(song.id), song.isFavorite);
            Assert.Equal(Facade.UserSongRecordService.GetBySongId(song.id)?.star ?? 0, song.star);
        }

        var hot = Facade.HotSongDesignService.ListHotSong(true).Select(s => s.id).ToList();
        Assert.Equal(songs.Where(s => s.isHot).Select(s => s.id).OrderBy(id => id), hot.OrderBy(id => id));
        // The hot list asked for with false is the same songs in reverse order.
        Assert.Equal(Enumerable.Reverse(hot), Facade.HotSongDesignService.ListHotSong(false).Select(s => s.id));
        // Albums may only name songs that have a design.
        Assert.All(Facade.AlbumService.ListAlbumVo(), album => Assert.All(album.songId, id => Assert.Contains(id, designs.Keys)));
    }

    [Fact]
    public void FavouriteToggleAddsTheSongOnceAndRemovesIt()
    {
        var favourites = Facade.FavoriteSongService;
        // An owned song that is not a favourite must exist, or First throws.
        var song = Songs.ListAllSongVo().First(s => s.isOwned && !s.isFavorite);
        Assert.True(favourites.SetFavoriteSong(song.id, true));
        Assert.True(Songs.GetSongVoBySongId(song.id).isFavorite);
        // An added favourite carries a positive timestamp.
        Assert.True(favourites.MapMyFavoriteSong()[song.id].timestamp > 0);
        // Adding a song that is already a favourite is refused, so it is never listed twice.
        Assert.False(favourites.SetFavoriteSong(song.id, true));

        Assert.True(favourites.SetFavoriteSong(song.id, false));
        Assert.False(Songs.GetSongVoBySongId(song.id).isFavorite);
        Assert.False(favourites.MapMyFavoriteSong().ContainsKey(song.id));
    }

    [Fact]
    public void BuyingACoinSongSpendsItsPriceOwnsItAndCountsForTheAchievement()
    {
        var design = Facade.SongDesignService.MapAll().Values.First(d => d.type == SongDesignType.Coin && !Owns(d.songId, ItemType.Song));
        // Twice the price means the refused second buy below cannot be blamed on too few coins.
        Users.IncreaseCoin(design.price * 2); // enough to buy it twice
        int coins = Coins;
        Assert.True(Shop.Buy(design.songId, ItemType.Song));
        var song = Songs.GetSongVoBySongId(design.songId);
        // Buying a song also marks it as a favourite.
        Assert.True(song.isOwned && song.isFavorite);
        var starSong = Facade.SongDesignService.MapAll().Values.First(d => d.type == SongDesignType.Star);
        // Because of ||, if the repeat buy wrongly succeeds the star song is not tried, and the
        // assert fails anyway. A star-type song can never be bought with coins.
        Assert.False(Shop.Buy(design.songId, ItemType.Song) || Shop.Buy(starSong.songId, ItemType.Song));
        // Only one price has been taken for the three attempts.
        Assert.Equal(coins - design.price, Coins);

        int coinSongs = Facade.ItemOwnService.ListItemsByType(ItemType.Song).Count(s => s.takeType == ItemTakeType.Coin);
        var achievement = Facade.AchievementService.ListAllAchievement().Single(a => a.key == "CoinSongCount");
        // Progress counts the coin-bought songs owned but never goes past the goal. Example: 7
        // owned against a goal of 5 shows 5 and the state Reach.
        Assert.Equal(Math.Min(coinSongs, achievement.totalProgress), achievement.currentProgress);
        Assert.Equal(coinSongs >= achievement.totalProgress ? AchievementState.Reach : AchievementState.Unreached, achievement.state);
    }

    [Fact]
    public void EarningStarsUnlocksTheStarSongsOfThatLevelOnly()
    {
        var designs = Facade.SongDesignService.MapAll();
        // The lowest star-unlock level above the player's stars, so earning up to it unlocks only
        // this level's songs.
        var next = designs.Values.Where(d => d.type == SongDesignType.Star && d.level > Player.star).OrderBy(d => d.level).First();
        // Reading the newest unlocks here empties what came before, so the Contains check below
        // sees only unlocks from this test.
        AchievementManager.GetInstance().ListNewestUnlockSongIds();
        System.Threading.Thread.Sleep(2); // unlocks are told apart from this check by their millisecond

        // One star short of the level must not unlock the song.
        EarnStars(next.level - 1);
        Assert.False(Owns(next.songId, ItemType.Song));
        EarnStars(next.level);
        Assert.True(Owns(next.songId, ItemType.Song) && Songs.GetSongVoBySongId(next.songId).isOwned);
        Assert.Contains(next.songId, AchievementManager.GetInstance().ListNewestUnlockSongIds());
        var byLevel = Facade.ItemOwnService.ListItemsByType(ItemType.Song).Where(s => s.takeType == ItemTakeType.LevelUnlock);
        // Every song owned through a level unlock is of the star type.
        Assert.All(byLevel, s => Assert.Equal(SongDesignType.Star, designs[s.itemId].type));
    }

    [Fact]
    public void StarAchievementIsReachedOnceAndPaysItsRewards()
    {
        // A local function, so each call reads the achievement afresh instead of the copy taken
        // before stars were earned.
        AchievementVO Achievement() => Facade.AchievementService.ListAllAchievement().Single(a => a.key == "UserStar");
        var goal = Achievement();
        // Reward ids are resolved once, before the achievement pays them.
        var rewards = goal.rewards.Select(Facade.RewardService.Get).ToList();
        // The stars are earned only while the goal is unreached. On a later run the block is
        // skipped and only the reached state is checked.
        if (Player.star < goal.totalProgress)
        {
            Assert.Equal(AchievementState.Unreached, goal.state);
            EarnStars(goal.totalProgress - 1);
            // The declarators run left to right, so coins is read before EarnStars plays. The gain
            // must then be the play coins plus the coin rewards of the achievement.
            int coins = Coins, paid = EarnStars(goal.totalProgress);
            Assert.Equal(coins + paid + rewards.Where(r => r.type == ItemType.Coin).Sum(r => r.count), Coins);
        }
        Assert.Equal((AchievementState.Reach, goal.totalProgress), (Achievement().state, Achievement().currentProgress));
        // Rewards other than coins are items the player must now own.
        Assert.All(rewards.Where(r => r.type != ItemType.Coin), r => Assert.True(Owns(r.itemId, r.type)));

        // before is read first again. One more star must bring only the play coins, so the
        // achievement pays a single time.
        int before = Coins, more = EarnStars(Player.star + 1);
        Assert.Equal(before + more, Coins);
    }

    static CatDetailWindow ShowCatDetail(CatVo cat)
    {
        var window = (CatDetailWindow)WindowManager.Show("CatDetailWindow");
        CatListItemRender.onCatItemClickEvent.Invoke(cat); // as the cat's row does once the window shows
        Engine.Step();
        return window;
    }

    [Fact]
    public void CatDetailWindowLevelsACatUpWithCatFoodAndPutsAnotherCatToUse()
    {
        // The VO list keeps the same order as the raw cat list, and exactly one cat is marked as
        // in use, the user's own.
        var cats = Cats.ListAllCatVo();
        Assert.Equal(Cats.ListCats().Select(c => c.id), cats.Select(c => c.id));
        int using0 = Player.catId;
        Assert.Equal(using0, cats.Single(c => c.isUsing).id);

        // An owned cat that can still level up must exist.
        var mine = cats.First(c => c.isOwn && c.level < c.maxLevel);
        var model = Cats.GetCatById(mine.id);
        int level = Facade.UserCatService.GetByCatId(mine.id).level;
        // Exactly the food one level up needs is added, so the refund-free spend can be checked
        // below.
        Users.IncreaseCatFood(mine.levelUpNeed);
        int food = Player.catFood;
        var window = ShowCatDetail(mine);
        Assert.Equal(mine.showName, window.catName.text);
        GameServerFixture.Press(window, "LevelUpBtn");
        Assert.Equal(level + 1, Facade.UserCatService.GetByCatId(mine.id).level);
        // The cost to leave level L sits at index L - 1. Example: from level 2 the price is
        // levelUpNeedCatFood[1].
        Assert.Equal(food - model.levelUpNeedCatFood[level - 1], Player.catFood);
        // After the level-up the window shows the new level, the cost of the next step at index
        // level, and the bonus from the addition table at that same index.
        Assert.Equal(("Lv" + (level + 1), model.levelUpNeedCatFood[level].ToString(), "+" + model.levelUpScoreAddition[level] + "%"),
            (window.catCurrentLevel.text, window.levelUpNeed.text, window.catAddition.text));
        GameServerFixture.Press(window, "CloseBtn");

        // a cat won from gift-box pieces: enough pieces make the whole cat
        var won = Cats.ListCats().Where(c => c.pieceCount > 0 && !Owns(c.id, ItemType.Cat)).OrderByDescending(c => c.triggerStar).First();
        // Adding a full set of pieces turns them into the cat, and the piece count goes back to
        // zero.
        Facade.ItemOwnService.Add(new ItemOwn { itemId = won.id, type = ItemType.CatPiece, count = won.pieceCount, takeType = ItemTakeType.LotteryDraw, timestamp = Now });
        Assert.True(Owns(won.id, ItemType.Cat));
        Assert.True(Cats.GetCatVoById(won.id).isOwn); // the cat list shows it owned at once
        Assert.Equal(0, Facade.ItemOwnService.GetItemCountByItemIdAndType(won.id, ItemType.CatPiece));
        try
        {
            window = ShowCatDetail(Cats.GetCatVoById(won.id));
            GameServerFixture.Press(window, "UseBtn");
            // Both the user's cat id and the cat the CatManager holds switch to the cat used.
            Assert.Equal((won.id, won.id), (Player.catId, CatManager.CurrentCat.cat.id));
            Assert.Equal(won.id, Cats.ListAllCatVo().Single(c => c.isUsing).id);
            Assert.True(window.usingBtn.activeSelf && !window.useBtn.activeSelf);
            GameServerFixture.Press(window, "CloseBtn");
            Engine.Run(() => !window, 5, false);
        }
        finally
        {
            // The earlier cat is set back in the cat service and on the user alike, so both
            // records agree again.
            Cats.SetCatById(using0);
            Users.SetCatId(using0);
        }
    }

    [Fact]
    public void LevelUpAndFeedingAreRefusedWithoutCatFoodOrAtTheirLimitAndSpendNothing()
    {
        var cat = Cats.GetCatById(Player.catId); // an owned cat never comes visiting
        var cats = Facade.UserCatService;
        UserCat Mine() => cats.GetByCatId(cat.id);
        // The cats are saved as JSON text, so the restore below works from a separate copy and not
        // from the objects the feeding changes.
        var saved = JsonUtil.SerializeToString(cats.MapAllUserCat());
        int amount = GameConfig.CatFoodInitialAmount;
        try
        {
            // All cat food is spent first, so both actions below lack food.
            Users.IncreaseCatFood(-Player.catFood);
            var before = (Mine().level, Mine().favor);
            Assert.False(cats.Feed(cat.id, amount));
            Assert.False(cats.LevelUp(cat.id, cat.levelUpNeedCatFood[before.level - 1]));
            // Refused actions leave level and favor unchanged.
            Assert.Equal(before, (Mine().level, Mine().favor));

            // Each round adds exactly one portion and feeds it, so the food is back to zero after
            // every feed.
            while (Mine().favor < cat.maxFavor)
            {
                int favor = Mine().favor, times = Mine().feedTimes;
                Users.IncreaseCatFood(amount);
                Assert.True(cats.Feed(cat.id, amount));
                int gain = Mine().favor - favor;
                // A gain is either what was left up to the maximum, cut short at the cap, or one
                // of the configured gains for this portion size.
                Assert.True(gain == cat.maxFavor - favor || cat.addFavor[amount.ToString()].num.Contains(gain), "favor grew by " + gain);
                // A zero gain is allowed only once the cat has been fed at least the configured
                // number of times.
                Assert.True(gain > 0 || times >= GameConfig.CatRandomAddFavorNotZeroTimes);
                Assert.Equal(0, Player.catFood);
            }
            while (Mine().level < cat.maxLevel)
            {
                // The cost is looked up from the current level before each step, since the level
                // rises on every pass.
                Users.IncreaseCatFood(cat.levelUpNeedCatFood[Mine().level - 1]);
                Assert.True(cats.LevelUp(cat.id, cat.levelUpNeedCatFood[Mine().level - 1]));
            }
            Users.IncreaseCatFood(amount);
            // At maximum favor and level both are refused. Through ||, a wrongly accepted feed
            // would skip the level-up try and still fail the assert.
            Assert.False(cats.Feed(cat.id, amount) || cats.LevelUp(cat.id, amount));
            // The refused actions spent nothing of the portion added.
            Assert.Equal(amount, Player.catFood);
            // At the top level the bonus is the table's last entry.
            Assert.Equal(cat.levelUpScoreAddition[cat.maxLevel - 1], Mine().addition);
        }
        finally { cats.SaveAll(JsonUtil.DeserializeFromString<Dictionary<int, UserCat>>(saved)); }
    }

    [Fact]
    public void RandomCatVisitsIsFedInItsWindowAndTheVisitEnds()
    {
        var owned = Cats.GetUserOwnCatDictionary();
        // The lowest trigger star among cats the player does not own. Min throws if every cat is
        // owned.
        int lowest = Cats.ListCats().Where(c => !owned.ContainsKey(c.id)).Min(c => c.triggerStar);
        if (Player.star < lowest)
            EarnStars(lowest);
        var visits = Facade.CatRandomService;
        visits.ResetCatRandomCache();
        // A visit is drawn at random, so triggering is retried up to a hundred times until a cat
        // appears.
        for (int i = 0; i < 100 && visits.Get().triggerCat == null; i++)
            visits.TriggerCatRandom();
        var cat = visits.Get().triggerCat;
        Assert.True(!owned.ContainsKey(cat.id) && cat.triggerStar <= Player.star);
        // Triggering again while a cat is visiting reports true and keeps the same cat.
        Assert.True(visits.TriggerCatRandom());
        Assert.Equal(cat.id, visits.Get().triggerCat.id);

        Users.IncreaseCatFood(GameConfig.CatFoodInitialAmount);
        int food = Player.catFood, favor = Facade.UserCatService.GetByCatId(cat.id).favor;
        bool hidden = false;
        // The same local function is used to add and remove the listener. Delegates with the same
        // target and method compare equal, so the removal matches.
        void Hide() => hidden = true;
        CatRandomWindow.onHideCatRandomBtnEvent.AddListener(Hide);
        try
        {
            var window = (CatRandomWindow)WindowManager.Show("CatRandomWindow", 0.8f);
            Engine.Step();
            Assert.Equal(Cats.GetCatVoById(cat.id).showName, window.catName.text);
            GameServerFixture.Press(window, "FeedBtn");
            Assert.Equal(food - GameConfig.CatFoodInitialAmount, Player.catFood);
            Assert.True(Facade.UserCatService.GetByCatId(cat.id).favor > favor);
            // Feeding ends the visit and raises the event that hides the visit button.
            Assert.True(visits.Get().triggerCat == null && hidden);
            Engine.Run(() => !window, 5, false);
            Assert.False(window);
        }
        finally { CatRandomWindow.onHideCatRandomBtnEvent.RemoveListener(Hide); }
    }

    [Fact]
    public void SkinsBuyAThemeWithCoinsOnlyOnceAndUseIt()
    {
        var theme = Facade.ThemeService.ListThemes().First(t => t.type == ItemTakeType.Coin && !Owns(t.id, ItemType.Theme));
        int using0 = Player.themeId, owned = -1;
        // Records the current value carried by the theme change event, so the buy can be seen to
        // raise it.
        void OnTheme(ChangeData change) => owned = change.CurrentValue;
        ItemEvent.onThemeChange.AddListener(OnTheme);
        try
        {
            // Brings the coins to one below the price. Example: price 500 and 820 coins gives
            // IncreaseCoin(-321), leaving 499.
            Users.IncreaseCoin(theme.price - 1 - Coins);
            Assert.False(Shop.Buy(theme.id, ItemType.Theme));
            Assert.True(Coins == theme.price - 1 && !Owns(theme.id, ItemType.Theme));

            // Adds the price plus one, leaving twice the price, so after one buy exactly the price
            // remains, as checked below.
            Users.IncreaseCoin(1 + theme.price);
            Assert.True(Shop.Buy(theme.id, ItemType.Theme));
            Assert.True(owned == 1 && Owns(theme.id, ItemType.Theme));
            Assert.False(Shop.Buy(theme.id, ItemType.Theme));
            // Cat pieces cannot be bought through the shop in this way.
            Assert.False(Shop.Buy(Cats.ListCats()[0].id, ItemType.CatPiece));
            Assert.Equal(theme.price, Coins);
            Assert.True(Users.SetThemeId(theme.id));
            Assert.Equal(theme.id, Player.themeId);
        }
        finally
        {
            ItemEvent.onThemeChange.RemoveListener(OnTheme);
            Users.SetThemeId(using0);
        }
    }

    [Fact]
    public void TasksProgressFromCheckInAndPlayingAndPayTheirRewardOnce()
    {
        // The task config is read raw, so each task's behavior and condition type comes from the
        // source and not from the service.
        var config = JsonManager.Load<List<EvroVan.Model.Task>>(ConfigResourceName.Task).ToDictionary(t => t.id);
        Dictionary<int, TaskVO> Tasks() => Facade.TaskService.ListAllTaskVo().ToDictionary(t => t.id);
        // Progress gained by one task since the given snapshot.
        int Grown(Dictionary<int, TaskVO> before, int id) => Tasks()[id].currentProgress - before[id].currentProgress;
        bool Open(TaskVO t) => t.state == TaskState.Unfinished;

        var before = Tasks();
        LastCheckInYesterday();
        Assert.True(Facade.CheckInService.CheckIn());
        // Only unfinished tasks are checked. A check-in adds one to check-in tasks and nothing to
        // the others.
        foreach (var t in before.Values.Where(Open))
            Assert.Equal(config[t.id].behaviorType == TaskBehaviorType.CheckIn ? 1 : 0, Grown(before, t.id));

        before = Tasks();
        Facade.PlaySongLogService.Play(GameConfig.DefaultUnlockSong[0], 1, 0);
        // Tasks with special conditions are left out. A play adds one to play-song tasks that have
        // no conditions.
        foreach (var t in before.Values.Where(t => Open(t) && config[t.id].conditionType == ConditionType.Normal))
            Assert.Equal(config[t.id].behaviorType == TaskBehaviorType.PlaySong && config[t.id].conditions.Count == 0 ? 1 : 0, Grown(before, t.id));

        // A finished task paying coins must exist by now.
        var done = Tasks().Values.First(t => t.state == TaskState.Finish && t.reward.type == ItemType.Coin);
        int coins = Coins;
        // An unfinished task's reward is refused.
        Assert.False(Facade.TaskService.FinishTaskAndReceiveReward(Tasks().Values.First(Open).id));
        Assert.True(Facade.TaskService.FinishTaskAndReceiveReward(done.id));
        // A claimed task cannot be claimed again, so its coins come once and its state becomes
        // AlreadyObtained.
        Assert.False(Facade.TaskService.FinishTaskAndReceiveReward(done.id));
        Assert.Equal(coins + done.reward.count, Coins);
        Assert.Equal(TaskState.AlreadyObtained, Tasks()[done.id].state);
    }

    // A second instance of a running service, wired as the container wired the first and started as at the next start,
    // over the configs and saved data as they are now; its listener on the event goes off again (and is given back).
    static (T service, UnityAction<TArg> listener) Started<T, TArg>(UnityEvent<TArg> heard, string listener) where T : class, new()
    {
        // Built with new, outside the container, so Init runs again on an object of its own.
        var service = new T();
        // Each non-public instance field marked autowired is copied from the container's instance,
        // so both objects share the same dependencies.
        foreach (var field in typeof(T).GetFields(BindingFlags.NonPublic | BindingFlags.Instance).Where(f => f.IsDefined(typeof(AutowiredAttribute))))
            field.SetValue(service, field.GetValue(BeanContainer.Resolve<T>()));
        // A delegate to the named method on the new instance. It equals the one Init adds, since
        // both have the same target and method, so it can be removed by value.
        var call = (UnityAction<TArg>)Delegate.CreateDelegate(typeof(UnityAction<TArg>), service, listener);
        // Init is called by reflection. The finally block removes the listener even if Init
        // throws, so the event does not keep calling the extra instance; the test can still call
        // it directly.
        try { typeof(T).GetMethod("Init").Invoke(service, null); }
        finally { heard.RemoveListener(call); }
        return (service, call);
    }

    [Fact]
    public void AchievementsAndTasksStartOverDataSavedUnderAnOlderConfig()
    {
        // The config files are read from and written to the project's Resources folder on disk.
        string Config(ConfigResourceName name) => Path.Combine(Application.dataPath, "Resources", name.GetLocalPath());
        var configs = new[] { ConfigResourceName.Achievement, ConfigResourceName.Task }.ToDictionary(n => n, n => File.ReadAllText(Config(n)));
        // Appends rows to a JSON array: trailing space and the closing bracket are cut off, then a
        // comma, the rows and a new bracket follow. Example: "[{a}]\n" becomes "[{a},{b}]".
        void Gains(ConfigResourceName name, params string[] rows) =>
            File.WriteAllText(Config(name), configs[name].TrimEnd().TrimEnd(']') + "," + string.Join(",", rows) + "]");
        string Saved(string key) => Path.Combine("service", key + ".json");
        // The saved service data the test overwrites is kept, to be written back at the end.
        var saved = new[] { "AchievementSummary", "UserTask", "RandomTask" }.ToDictionary(k => k, k => FileManager.ReadFile(Saved(k)));
        try
        {
            // The first start, with two achievements on one key.
            Gains(ConfigResourceName.Achievement, """{"id":90,"key":"UserStar","value":100000,"rewards":[]}""");
            // The summary is deleted, so this start finds no saved progress.
            ServiceDataUtil.Del("AchievementSummary");
            var (achievements, _) = Started<AchievementServiceImpl, AchievementValueData>(AchievementEvent.onAchievementValueChange, "AddAchievementValue");
            Assert.Equal(3, achievements.ListAllAchievement().Count(a => a.currentProgress == 0));
            // A summary saved before the config had the key CoinSongCount.
            ServiceDataUtil.Save("AchievementSummary", new Dictionary<string, int> { ["UserStar"] = 5 });
            (achievements, _) = Started<AchievementServiceImpl, AchievementValueData>(AchievementEvent.onAchievementValueChange, "AddAchievementValue");
            // The saved value of 5 carries over for UserStar. CoinSongCount, absent from the saved
            // summary, starts from 0.
            Assert.Equal((5, 0), (achievements.ListAllAchievement().First(a => a.key == "UserStar").currentProgress,
                achievements.ListAllAchievement().Single(a => a.key == "CoinSongCount").currentProgress));

            // Saved tasks, then the config gains a task and a random task; a song of the random one is played.
            Gains(ConfigResourceName.Task, """{"id":90,"type":1,"conditionType":1,"conditions":[],"behaviorType":2,"totalProgress":1,"rewardId":1}""",
                """{"id":91,"type":1,"conditionType":2,"conditions":[{"key":"SongId","compareType":2,"attach":"{\"difficulty\":1}"}],"behaviorType":2,"totalProgress":1,"rewardId":2}""");
            // The task listener is handed back as played, so a play can be sent to this instance
            // alone.
            var (tasks, played) = Started<TaskServiceImpl, BehaviorData>(UserBehaviorEvent.onBehaviorAction, "CheckAndRefreshTask");
            Assert.Equal((0, 0), (tasks.ListAllTaskVo().Single(t => t.id == 90).currentProgress, tasks.ListAllTaskVo().Single(t => t.id == 91).currentProgress));
            // The song picked for random task 91 is read from its saved record and played.
            played(new BehaviorData().PlaySong(ServiceDataUtil.Get<Dictionary<int, RandomTask>>("RandomTask")[91].conditions[0].value, 1));
            // The play counts for both the unconditioned play task 90 and the random task 91.
            Assert.Equal((1, 1), (tasks.ListAllTaskVo().Single(t => t.id == 90).currentProgress, tasks.ListAllTaskVo().Single(t => t.id == 91).currentProgress));
        }
        finally
        {
            // Configs and saved data are written back even when an assert above failed.
            foreach (var config in configs)
                File.WriteAllText(Config(config.Key), config.Value);
            foreach (var data in saved)
                FileManager.WriteFile(Saved(data.Key), data.Value);
        }
    }

    [Fact]
    public void TrophiesGiveTitlesAndThePkRulesPageListsThem()
    {
        var trophies = Facade.TrophyService;
        var rules = trophies.ListRatingRules();
        string Title(int level) => Facade.LanguageService.GetBaseShowName(rules[level].titleName);
        // raised starts at -1, so a count from the event is told apart from none.
        int cups = trophies.Get().Count, raised = -1;
        void OnCups(int count) => raised = count;
        UserInfoEvent.onTrophyChange.AddListener(OnCups);
        try
        {
            // Saving exactly the cups of rule 1 raises the event with that count and gives the
            // title of level 1.
            trophies.Save(rules[1].trophy);
            Assert.Equal((rules[1].trophy, Title(1)), (raised, trophies.TitleNow()));
            // One cup below a threshold stays on the level beneath.
            Assert.Equal(0, trophies.LevelByCup(rules[1].trophy - 1));
            // Counts beyond the last threshold stay on the last level.
            Assert.Equal(rules.Count - 1, trophies.LevelByCup(rules.Last().trophy + 1000));
            // Taking away more than is held leaves zero cups rather than a negative count.
            trophies.Add(-rules[1].trophy - 5);
            Assert.Equal(0, trophies.Get().Count);
        }
        finally
        {
            UserInfoEvent.onTrophyChange.RemoveListener(OnCups);
            trophies.Save(cups);
        }

        var page = (FightDescriptionPage)WindowManager.Show("FightDescriptionPage");
        // The hidden template row is left out, so only the rows made from it are counted.
        LvTemplate[] Rows() => page.content.GetComponentsInChildren<LvTemplate>(true).Where(r => r.gameObject != page.lvTemplate).ToArray();
        // The rows may fill in over later steps, so the test waits for one row per rule.
        Engine.Run(() => Rows().Length >= rules.Count, 5, false);
        Assert.Equal(rules.Select((r, i) => (Title(i), r.coin.ToString())), Rows().Select(r => (r.titleBig.text, r.coinNum.text)));
        // The first four win rewards appear signed when positive. Example: 10 shows "+10", -5
        // shows "-5" and 0 shows "0".
        Assert.Equal(PkConfig.WinCupRewards.Take(4).Select(n => n > 0 ? "+" + n : n.ToString()),
            new[] { page.winReward1St.text, page.winReward2Nd.text, page.winReward3Th.text, page.winReward4Th.text });
        GameServerFixture.Press(page, "CloseBtn");
        Engine.Run(() => !page, 5, false);
    }

    [Fact]
    public void LifeComesBackOnePerRecoverTimeUpToTheMaximum()
    {
        var lives = Facade.LifeService;
        int max = GameConfig.MaxEnergy, period = GameConfig.EnergyRecoverTime;
        // Life is set to three below the maximum.
        Users.IncreaseLife(max - 3 - Player.life);
        // Two and a half periods since the last recovery give back two lives when read; the half
        // period counts for nothing. Example: max 30 goes from 27 to 29.
        lives.SaveLife(new Life { lastRecoverTimestamp = Now - period * 2 - period / 2 });
        Assert.Equal(max - 1, Player.life);
        Assert.True(lives.LifeRecoverOnce());
        Assert.Equal(max, Player.life);
        // At the maximum a further recovery is refused.
        Assert.False(lives.LifeRecoverOnce());

        // Five periods in the past still leave life at the maximum, never above it.
        lives.SaveLife(new Life { lastRecoverTimestamp = Now - period * 5L });
        Assert.Equal(max, Player.life);
        long spent = Now;
        Assert.True(Users.IncreaseLife(-1));
        Assert.True(lives.GetLastRecoverTimestamp() >= spent, "spending from full starts the clock anew");
        // Just after spending, the restarted clock has nothing to recover, so life stays one below
        // the maximum.
        lives.CheckNeedLifeRecover();
        Assert.Equal(max - 1, Player.life);
        // Spending more than is held is refused.
        Assert.False(Users.IncreaseLife(-max));
        // The life spent above is recovered, bringing the counter back from one below the maximum.
        lives.LifeRecoverOnce();
    }

    [Fact]
    public void SwitchingLanguageChangesTheNamesGiven()
    {
        string language = Player.language;
        var song = Songs.ListAllSongVo()[0];
        var cat = Cats.ListAllCatVo()[0];
        var album = Facade.AlbumService.ListAlbumVo()[0];
        (string, string, string, string) Names() => (Facade.LanguageService.GetBaseShowName("Sign"), song.showName, cat.showName, album.showName);
        var names = Names();
        int changed = 0;
        void OnChanged() => changed++;
        GameEvent.OnLanguageChanged.AddListener(OnChanged);
        try
        {
            Assert.True(Users.SetLanguage(Language.ZH_CN.Code));
            // Switching raises the language event once.
            Assert.Equal(1, changed);
            var zh = Names();
            Assert.True(names.Item1 != zh.Item1 && names.Item2 != zh.Item2 && names.Item3 != zh.Item3 && names.Item4 != zh.Item4, zh.ToString());
            // A key with no text comes back as the key itself.
            Assert.Equal("NoSuchKey", Facade.LanguageService.GetBaseShowName("NoSuchKey"));
        }
        finally
        {
            GameEvent.OnLanguageChanged.RemoveListener(OnChanged);
            Users.SetLanguage(language);
        }
        // Once the language is back, every name is as before.
        Assert.Equal(names, Names());
    }

    [Fact]
    public void NewUserGetsTheDefaultsAndFirstLoginComesFromTheSavedTimestamps()
    {
        // Holds the user as it was. The default user made below is a new object, so this one keeps
        // the old values.
        var saved = Player;
        bool firstToday = Users.IsTodayFirstLogin();
        User Copy(long created, long lastLogin)
        {
            // A deep copy through JSON, with its creation and last login times replaced.
            var copy = JsonUtil.DeserializeFromString<User>(JsonUtil.SerializeToString(saved));
            (copy.createTimestamp, copy.lastLoginTimestamp) = (created, lastLogin);
            return copy;
        }
        try
        {
            var fresh = Users.CreateAndSaveDefaultUser();
            Assert.Equal((GameConfig.EnergyInitialAmount, GameConfig.CoinInitialAmount, 0, GameConfig.DefaultUseTheme, GameConfig.DefaultUseCat, Language.EN.Code),
                (fresh.life, fresh.coin, fresh.star, fresh.themeId, fresh.catId, fresh.language));
            // The user service now holds the very default object it returned.
            Assert.Same(fresh, Player);
            Assert.Equal(fresh.coin, EvroVan.Service.Common.ServiceDataUtil.Get<User>(StorageKey.USER).coin);
            // Created now with the last login yesterday: the first login today and also a new
            // user's first login.
            Users.SaveUser(Copy(Now, Yesterday));
            Assert.True(Users.IsTodayFirstLogin() && Users.IsNewUserFirstLogin());
            // Created yesterday: still the first login today, but no longer a new user's.
            Users.SaveUser(Copy(Yesterday, Yesterday));
            Assert.True(Users.IsTodayFirstLogin() && !Users.IsNewUserFirstLogin());
        }
        finally { Users.SaveUser(Copy(saved.createTimestamp, firstToday ? Yesterday : Now)); }
        Assert.Equal(firstToday, Users.IsTodayFirstLogin());
    }

    [Fact]
    public void APlayWithMorePointsAndFewerStarsKeepsTheBestRecordAndTheTotalStars()
    {
        var songId = Songs.ListAllSongVo()[0].id;
        UserSongRecord Record() => Facade.UserSongRecordService.GetBySongId(songId);
        // The score is one above any record, and the stars are at least one and not below the
        // record's.
        int score = (Record()?.score ?? 0) + 1, star = Math.Max(Record()?.star ?? 0, 1);
        Facade.PlaySongLogService.Play(songId, score, star);
        int stars = Player.star;
        // More points with fewer stars keeps the best of each in the record: the new score and the
        // old stars.
        Facade.PlaySongLogService.Play(songId, score + 1, star - 1);
        Assert.Equal((score + 1, star), (Record().score, Record().star));
        Facade.PlaySongLogService.Play(songId, score + 2, star);
        // Playing again with stars no higher than the record leaves the player's total stars
        // unchanged.
        Assert.Equal(stars, Player.star);
    }
}
