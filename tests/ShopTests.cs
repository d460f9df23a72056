// The shop, the not-enough screen and the store: through the host, and in-process on ShopPanel.
using FairyGUI;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// Most tests here drive the game in a host process through HostRun scripts and read the text dumps
/// each "show" prints. The last two run the game in this process through one shared start.
/// </summary>
public class ShopTests
{
    [Fact]
    public void GemRowSpendsGemsGrantsFuelOnceAndThePopupCloses()
    {
        // Shows splits the output into one dump per "show": after the shop opens, 0.1 s after the
        // two taps, and 2 s later.
        string[] shows = HostRun.Shows(HostRun.Run("wait 5; click TopPanel GLAddBtn; wait 1; show; "
            + "click ShopPanel ItemList/3/KACData/BuyBtn; click ShopPanel ItemList/3/KACData/BuyBtn; wait 0.1; show; wait 2; show"));

        // Opened from the fuel add button, the list is scrolled to 30%, and row 3 costs 10 gems,
        // all of the player's 10.
        Assert.Contains("ItemList list scrolled 30%", shows[0]);
        Assert.Contains("ItemList/3/KACData/BuyBtn button \"10\"", shows[0]);
        Assert.Contains("ZSText text \"10\"", shows[0]);
        Assert.Contains("GLText text \"5/5\"", shows[0]);
        Assert.Contains("[AcquirePanel]", shows[1]);
        // The popup lists one unit granted.
        Assert.Contains("ShowItemList/0/NumValue text \"1\"", shows[1]);
        // The second tap fell inside the guard: one purchase, and no not-enough screen.
        Assert.Contains("ZSText text \"0\"", shows[2]);
        // 10 - 10 = 0 gems, and fuel goes to 6, over the maximum of 5.
        Assert.Contains("GLText text \"6/5\"", shows[2]);
        Assert.DoesNotContain("[AcquirePanel]", shows[2]);
        Assert.DoesNotContain("[GoShopPanel]", shows[2]);
    }

    [Fact]
    public void RealMoneyRowIsRefusedByTheUnpaidStore()
    {
        string output = HostRun.Run("wait 5; click TopPanel OnClick02; wait 1; show; click ShopPanel ItemList/6/BuyBtnLoader; wait 2; show");
        string[] shows = HostRun.Shows(output);

        Assert.Contains("ItemList list scrolled 100%", shows[0]);
        Assert.Contains("ItemList/6/NumText text \"X60\"", shows[0]);
        Assert.Contains("ItemList/6/BuyBtnLoader loader BuyBtn \"$0.99\"", shows[0]);
        // The store's refusal is logged outside any dump, so it is checked on the whole output.
        Assert.Contains("[store] purchase 304006 refused (unpaid)", output);
        // Nothing was spent or granted: gems stay at 10, the shop stays open and no popup appears.
        Assert.Contains("ZSText text \"10\"", shows[1]);
        Assert.Contains("[ShopPanel]", shows[1]);
        Assert.DoesNotContain("[AcquirePanel]", shows[1]);
    }

    [Fact]
    public void TooFewGemsOpenTheNotEnoughScreenWhoseButtonsGoToTheShopOrClose()
    {
        // The pauses let the program catch up, then pass the shop's 0.8 s tap guard.
        string[] shows = HostRun.Shows(HostRun.Run("wait 5; click TopPanel CPAddBtn; wait 1; sleep 3; "
            + "click ShopPanel ItemList/4/KACData/BuyBtn; wait 1; show; click GoShopPanel GoShopBtn; wait 1; show; "
            + "sleep 1; click ShopPanel ItemList/4/KACData/BuyBtn; wait 1; click GoShopPanel BG; wait 1; show"));

        // With 10 gems, row 4 is refused: the not-enough screen opens and gems and fuel are
        // untouched.
        Assert.Contains("TypeText text \"Not enough gems\"", shows[0]);
        Assert.Contains("ZSText text \"10\"", shows[0]);
        Assert.Contains("GLText text \"5/5\"", shows[0]);
        // The screen's shop button closes it and leaves the shop scrolled to 75%, while a tap on
        // its background closes it with the shop still open.
        Assert.DoesNotContain("[GoShopPanel]", shows[1]);
        Assert.Contains("ItemList list scrolled 75%", shows[1]);
        Assert.DoesNotContain("[GoShopPanel]", shows[2]);
        Assert.Contains("[ShopPanel]", shows[2]);
    }

    /// <summary>
    /// Lazy starts the game once for this process and gives both in-process tests the same run. Its
    /// value is the save folder later passed to the host.
    /// </summary>
    private static readonly Lazy<string> Game = new Lazy<string>(Fixture.StartGame);

    [Fact]
    public void PaidBundlesGrantAndTheIncomeBundleDoublesGoldAlsoAfterARestart()
    {
        string prefs = Game.Value;
        RoleDataManager role = RoleDataManager.Instance;
        // An id outside the catalogue is refused before any purchase is made.
        Assert.False(Purchasing.Instance.BuyProduct("999999")); // not in the store's catalogue
        // Tap returns null when the tap landed and an error text otherwise, as the hidden-button
        // check below shows; this tap opens the shop.
        Assert.Null(GRoot.inst.Tap("TopPanel", "ZSAddBtn"));
        PlayerLoop.Run(1);
        // The balances are still the new player's 0 gold, 10 gems and 0 chips.
        Assert.Equal((0, 10, 0), (role.Gold, role.Diamond, role.Chip));

        // The flag lets store purchases pay, and the finally block resets it so the store stays
        // unpaid afterwards even if a tap fails.
        UnityPurchasing.PayForTests = true;
        try
        {
            Assert.Null(GRoot.inst.Tap("ShopPanel", "ItemList/5/KACData/BuyBtn"));
            PlayerLoop.Run(2);
            // Waits past the shop's 0.8 s tap guard so the second purchase is not swallowed.
            Thread.Sleep(900);
            Assert.Null(GRoot.inst.Tap("ShopPanel", "ItemList/0/KACData/BuyBtn"));
            PlayerLoop.Run(2);
        }
        finally
        {
            UnityPurchasing.PayForTests = false;
        }

        // Card 0 after the income bundle: 60 gems, 50 chips, and its 4,000 gold doubled.
        Assert.Equal(2, role.GoldScale);
        Assert.Equal((8000, 70, 50), (role.Gold, role.Diamond, role.Chip));
        // Once the income bundle is bought, its button is hidden.
        Assert.Equal("ShopPanel/ItemList/5/KACData/BuyBtn is hidden", GRoot.inst.Tap("ShopPanel", "ItemList/5/KACData/BuyBtn"));
        // Writes the prefs out so the host process started next reads this save.
        PlayerPrefs.Save();

        // A restart on that save: the button stays hidden, and a coin row's gold is doubled.
        string[] shows = HostRun.Shows(HostRun.Run("wait 5; click TopPanel ZSAddBtn; wait 1; show; click ShopPanel ItemList/12/BuyBtnLoader; wait 3; show", prefs));
        // In the restarted host the scale still holds: the coin row shows 2,000 but pays 2 ×
        // 2,000, so gold goes from 8,000 to 12,000, and its price takes gems from 70 to 50.
        Assert.Contains("ItemList/5/KACData/ValueText text \"X2\"", shows[0]);
        Assert.DoesNotContain("ItemList/5/KACData/BuyBtn", shows[0]);
        Assert.Contains("ItemList/12/NumText text \"X2,000\"", shows[0]);
        Assert.Contains("CPText text \"8,000\"", shows[0]);
        Assert.Contains("ZSText text \"50\"", shows[1]);
        Assert.Contains("CPText text \"12,000\"", shows[1]);
    }

    [Fact]
    public void RewardMapLeavesOutZerosAndScalesCoinsByTheLevelsCar()
    {
        _ = Game.Value;
        // The panel is built without opening a window, only so GetRewards can be called.
        ShopPanel shop = new ShopPanel();
        ShopTable table = TableManager.Instance.ShopTable;
        // CurLevel is shared with every other test, so it is put back in the finally block.
        int level = RoleDataManager.Instance.CurLevel;
        try
        {
            // Level 1 fixes the car whose coin value the rewards are scaled from.
            RoleDataManager.Instance.CurLevel = 1;
            // Card 0: coins 2000 thousandths of level 1's 2000, gems and chips as they are.
            Assert.Equal(new Dictionary<int, long> { { 50001, 4000 }, { 50002, 60 }, { 50003, 50 } },
                shop.GetRewards(table.GetShopData("304000")));
            // Fuel and max fuel are shown together.
            Assert.Equal(new Dictionary<int, long> { { 50004, 3 } },
                shop.GetRewards(new ShopData { Live = 1, LiveMax = 2 }));
            // The income bundle rewards nothing to show.
            Assert.Empty(shop.GetRewards(table.GetShopData("304005")));

            // A level with another car has another coin value, so this row's coins show that
            // rewards follow the current level's car.
            RoleDataManager.Instance.CurLevel = LevelOfAnotherCar();
            long value = TableManager.Instance.PlayerCarTable.GetCarLevel10(RoleDataManager.Instance.CurLevel);
            Assert.NotEqual(2000, value);
            // This row pays three times that car's value.
            Assert.Equal(value * 3, shop.GetRewards(table.GetShopData("304013"))[50001]);
        }
        finally
        {
            RoleDataManager.Instance.CurLevel = level;
        }
    }

    /// <summary>
    /// The first level whose car is not level 1's.
    /// </summary>
    private static int LevelOfAnotherCar()
    {
        // Walks up from level 2 until the map table names a car different from level 1's.
        string first = TableManager.Instance.MapLevelTable.GetCurCarId(1);
        for (int level = 2; ; level++)
        {
            if (TableManager.Instance.MapLevelTable.GetCurCarId(level) != first)
            {
                return level;
            }
        }
    }
}
