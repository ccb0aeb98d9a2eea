using UnityEngine;
using Xunit;

public class BootTests
{
    [Fact]
    public void BootReachesMainMenuWithTheDataLoadedFromPlayFab()
    {
        TestBoot.ToMainMenu();

        Assert.NotNull(BullsDataManager.Instance.GetItemOfPlayfabID("Bull_Percolator"));
        Assert.NotNull(RiderDataManager.Instance.GetItemOfPlayfabID("Rider_JordanReyes"));
        Assert.False(SingletonBehaviour<CardsActionManager>.Instance.WaitingForPlayfab());
        Assert.False(SingletonBehaviour<CardsConsumablesManager>.Instance.WaitingForPlayfab());
        Assert.True(SingletonBehaviour<WalletManager>.Instance.UserPrizeMoney > 0);
    }
}
