using Elvinex.Socket;
using Elvinex.Util;
using EvroVan.Manager;
using System.Linq;
using System.Reflection;
using Elvinex.BeanContainer;
using EvroVan.Service.Impl;
using Xunit;

public class FoundationTests {
    [Fact]
    public void RingBufferKeepsFramesInOrderAcrossTheArrayEnd() {
        var ring = new RingBuffer(8);
        ring.WriteBuffer(new byte[] {1, 2, 3, 4, 5, 6}, 0, 6);
        var first = new byte[6];
        ring.ReadBuffer(first, 0, 6);
        ring.WriteBuffer(new byte[] {7, 8, 9, 10}, 0, 4);
        Assert.Equal(new byte[] {7, 8}, ring.GetRange(0, 2));
        Assert.Equal(4, ring.DataLength);
        var second = new byte[4];
        ring.ReadBuffer(second, 0, 4);
        Assert.Equal(new byte[] {7, 8, 9, 10}, second);
        Assert.Equal(0, ring.DataLength);
    }

    [Fact]
    public void RingBufferDropsAWriteLargerThanItsFreeSpaceWhole() {
        var ring = new RingBuffer(4);
        ring.WriteBuffer(new byte[] {1, 2, 3}, 0, 3);
        ring.WriteBuffer(new byte[] {4, 5}, 0, 2);
        Assert.Equal(3, ring.DataLength);
    }

    [Fact]
    public void JsonUtilSetValueConvertsConfigStrings() {
        JsonUtil.SetValue(typeof(GameConfig), "MaxEnergy", "7");
        JsonUtil.SetValue(typeof(GameConfig), "WatchCoinAdReward", "[10,20]");
        Assert.Equal(7, GameConfig.MaxEnergy);
        Assert.Equal(new[] {10, 20}, GameConfig.WatchCoinAdReward);
    }

    [Fact]
    public void BeanContainerFillsEveryAutowiredFieldOfTheServicesAndRunsTheirInit() {
        GameServerFixture.BootGame();
        foreach (var service in new object[] {BeanContainer.Resolve<TaskServiceImpl>(), BeanContainer.Resolve<AchievementServiceImpl>()}) {
            Assert.NotNull(service);
            var wired = service.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance)
                .Where(f => f.GetCustomAttribute<AutowiredAttribute>() != null).ToList();
            Assert.NotEmpty(wired);
            Assert.All(wired, f => Assert.NotNull(f.GetValue(service)));
        }
        Assert.NotEmpty(BeanContainer.Resolve<TaskServiceImpl>().ListAllTaskVo());
    }
}
