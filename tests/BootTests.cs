/*
 * Checks that booting reaches the main menu with catalog data loaded into the managers and a
 * positive prize-money balance, and that quitting writes the game's own prefs into the engine's
 * PlayerPrefs.
 */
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

public class QuitTests
{
    [Fact]
    public void QuittingSavesThePrefsTheGameHolds()
    {
        TestBoot.ToMainMenu();
        IxroNix.PlayerPrefs.SetBool("CompletedTutorialStep_9", true);
        // IxroNix.PlayerPrefs holds the value without writing the engine's PlayerPrefs yet; only
        // the quit below puts it there.
        Assert.False(UnityEngine.PlayerPrefs.HasKey("CompletedTutorialStep_9"));

        EngineHost.ApplicationQuit();

        // The bool set before the quit is read back from the engine's prefs as the int 1.
        Assert.Equal(1, UnityEngine.PlayerPrefs.GetInt("CompletedTutorialStep_9"));
    }
}
