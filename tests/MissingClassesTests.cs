/*
 * Checks small runtime classes after booting the game: the main-thread dispatcher, a tip that
 * removes itself, a particle burst flying to a target, and a cat list row that opens a detail
 * window. Each test advances frames by hand with Engine.Step or Engine.Run, using realTime false
 * where game time has to pass exactly. This way, timing and the order of events can be asserted
 * frame by frame.
 */
using System.Linq;
using System;
using System.IO;
using System.Threading;
using Elvinex.UI;
using Elvinex.UI.List;
using EvroVan.Common;
using EvroVan.Manager;
using EvroVan.Manager.Resource;
using EvroVan.UI.Cat;
using EvroVan.UI.Cat.Item;
using EvroVan.UI.Controller;
using EvroVan.VO;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using Xunit;

public class MissingClassesTests
{
    [Fact]
    public void DispatcherRunsWorkQueuedFromAnotherThreadOnTheMainLoop()
    {
        GameServerFixture.BootGame();
        var mainThread = Thread.CurrentThread.ManagedThreadId;
        var ranOn = 0;

        // Enqueue is called on a worker thread. After Join it has returned, and ranOn still being
        // 0 shows the work was only queued, not run there.
        var worker = new Thread(() => UnityMainThreadDispatcher.Instance()
            .Enqueue(() => ranOn = Thread.CurrentThread.ManagedThreadId));
        worker.Start();
        worker.Join();
        Assert.Equal(0, ranOn);

        // One engine frame drains the queue on the test's thread, the one the main loop runs on.
        Engine.Step();
        Assert.Equal(mainThread, ranOn);
    }

    [Fact]
    public void TipRemovesItselfAfterItsTime()
    {
        GameServerFixture.BootGame();
        var tip = new GameObject("Tip").AddComponent<Tip>();
        tip.tipText = new GameObject("Text").AddComponent<Text>();
        var removed = false;
        tip.OnWindowRemove.AddListener((window, hideBackground) => removed = true);

        tip.Show("Saved", 1f);
        Assert.Equal("Saved", tip.tipText.text);
        // With realTime false, game time advances without waiting. After 0.8 s of a 1 s tip it
        // still exists; a destroyed Unity object converts to false.
        Engine.Run(() => !tip, maxSeconds: 0.8f, realTime: false);
        Assert.True(tip);

        // A further second passes the 1 s mark, so the tip is destroyed and its OnWindowRemove
        // listener has fired.
        Engine.Run(() => !tip, maxSeconds: 1f, realTime: false);
        Assert.False(tip);
        Assert.True(removed);
    }

    [Fact]
    public void ParticlesRaiseEnterPerArrivalThenCompleteOnce()
    {
        GameServerFixture.BootGame();
        var coins = new GameObject("Coins").AddComponent<ParticleFlyToTarget>();
        int entered = 0, completed = 0, enteredBeforeComplete = -1;
        coins.OnParticleEnter.AddListener(() => entered++);
        coins.OnParticleFlyComplete.AddListener(() => { completed++; enteredBeforeComplete = entered; });

        // Sixteen particles fly from the origin to (3, 4, 0), five units away.
        coins.burst(16, Vector3.zero, new Vector3(3, 4, 0));
        Engine.Run(() => completed > 0, maxSeconds: 5, realTime: false);
        // The extra frame gives Unity time to finish destroying the particle children, and it
        // would let a second completion show up in the counts.
        Engine.Step();

        Assert.Equal(1, completed);
        Assert.Equal(16, enteredBeforeComplete);
        Assert.Equal(16, entered);
        Assert.Equal(0, coins.transform.childCount);
    }

    [Fact]
    public void CatRowOpensTheDetailWindowThenHandsItTheRowsCat()
    {
        GameServerFixture.BootGame();
        var row = new GameObject("CatRow", typeof(Button)).AddComponent<CatListItemRender>();
        // Index 1 requires the service to list at least two cats.
        var cat = Constant.Facade.CatService.ListAllCatVo()[1];
        new ListItemBase(cat).BindRenderer(row);
        CatVo clicked = null;
        void OnClick(CatVo vo) => clicked = vo;
        CatListItemRender.onCatItemClickEvent.AddListener(OnClick);
        Engine.Step();

        var openBefore = Object.FindObjectsOfType<CatDetailWindow>();
        row.GetComponent<Button>().onClick.Invoke();
        // The listener is removed before the next frame runs, yet clicked is still set, so
        // onCatItemClickEvent is raised within onClick itself.
        CatListItemRender.onCatItemClickEvent.RemoveListener(OnClick);
        Engine.Step();

        Assert.Same(cat, clicked);
        // Windows that were open before the click are excluded, and Single requires the click to
        // have opened exactly one new detail window.
        var opened = Object.FindObjectsOfType<CatDetailWindow>().Except(openBefore).Single();
        Assert.Equal(cat.showName, opened.catName.text);
    }
}
