// Upgrades: the workshop, the garage (car shop) and the aircraft panel typed into the host,
// a bought car in the next run, and the price, phase and level rules under them.
using System.Text.RegularExpressions;
using EnumConfig;
using UnityEngine;

/// <summary>
/// The host-run tests start from saves written here by SavedPlayer, and the rest call the tables
/// and RoleDataManager directly after FreshPlayer.
/// </summary>
public class UpgradeTests
{
    /// <summary>
    /// An empty save loaded as a returning player's (so nothing stays from an earlier test); its folder.
    /// </summary>
    private static string FreshPlayer()
    {
        string dir = Fixture.FreshSave();
        // Set before the two Init calls so RoleDataManager loads the empty save as a returning
        // player's.
        LocalDataTool.SetInt("IsNewPlayer", 1);
        // The tables and then the role data are loaded again from the emptied save.
        TableManager.Instance.Init();
        RoleDataManager.Instance.Init();
        // The folder is what the host runs take as their prefs.
        return dir;
    }

    /// <summary>
    /// The save of a player further on, written by the game's own RoleDataManager, for the host.
    /// </summary>
    private static string SavedPlayer(int level, long gold, int gems, int chips)
    {
        string dir = FreshPlayer();
        // The values are set straight on the manager and written with its own SaveData, so the
        // host reads them in the game's save format.
        RoleDataManager.Instance.CurLevel = level;
        RoleDataManager.Instance.Gold = gold;
        RoleDataManager.Instance.Diamond = gems;
        RoleDataManager.Instance.Chip = chips;
        RoleDataManager.Instance.SaveData();
        // Flushes PlayerPrefs so the host process sees the values just set.
        PlayerPrefs.Save();
        return dir;
    }

    private static string Coins(long n)
    {
        // "N0" with the invariant culture gives thousands commas and no decimals: 1000 becomes
        // "1,000", the form the panels print.
        return n.ToString("N0", System.Globalization.CultureInfo.InvariantCulture);
    }

    [Fact]
    public void WorkshopConfirmOrRowTapSpendsGoldAndRaisesLevelOnceATapShortGoldOpensGoShop()
    {
        // The player has 1,000 gold: the first row's upgrade costs 300 (leaving 700), the next
        // costs 375 (leaving 325), and Nitro's 500 is then more than is left.
        string output = HostRun.Run("wait 5; click LogonPanel WSBtn; wait 1; click WorkShopPanel ItemList/0/HelpBtn; wait 0.5; show; "
            + "sleep 2; click WorkShopPanel ItemList/0/ConfirmBtn; wait 0.1; click WorkShopPanel ItemList/0/ConfirmBtn; wait 2.4; show; sleep 1; "
            + "click WorkShopPanel ItemList/0; wait 2; show; sleep 1; "
            + "click WorkShopPanel ItemList/3/ConfirmBtn; wait 2; show",
            SavedPlayer(2, 1000, 10, 0));
        string[] s = HostRun.Shows(output);
        // Four dumps show that every "show" in the script ran.
        Assert.Equal(4, s.Length);
        Assert.Contains("ItemList/0/ItemText text \"Power Shot\"", s[0]);
        Assert.Contains("ItemList/0/HelpTip/TipText text \"Extra bullets", s[0]);
        Assert.DoesNotContain("ItemList/1/HelpTip", s[0]);
        // The "\n" join ties this price to row 0's bar, since the two lines are adjacent in the
        // dump.
        Assert.Contains("ItemList/0/LevelProgressBar progress 0/10\n  ItemList/0/ConfirmBtn button \"300\"", s[0]);
        Assert.Contains("ItemList/3/ItemText text \"Nitro\"", s[0]);
        // Row 4 stays locked because the player is at level 2.
        Assert.Contains("ItemList/4/UnlockWindow/UnlockLevelText text \"Level 10\"", s[0]);
        Assert.Contains("CPText text \"1,000\"", s[0]);
        // The second tap comes within the guard's 500 ms: one purchase.
        Assert.Contains("ItemList/0/LevelProgressBar progress 1/10\n  ItemList/0/ConfirmBtn button \"375\"", s[1]);
        // 1000 - 300 = 700, and the next price is 300 × 1.25 = 375.
        Assert.Contains("CPText text \"700\"", s[1]);
        // The help tip's 3 s transition has ended.
        Assert.DoesNotContain("HelpTip", s[1]);
        // A tap on the row itself also upgrades: 700 - 375 = 325, and 375 × 1.25 = 468.75 is cut
        // to 468.
        Assert.Contains("ItemList/0/LevelProgressBar progress 2/10\n  ItemList/0/ConfirmBtn button \"468\"", s[2]);
        Assert.Contains("CPText text \"325\"", s[2]);
        // Nitro costs 500: nothing is spent and the not-enough screen opens.
        Assert.Contains("ItemList/3/LevelProgressBar progress 0/10", s[3]);
        Assert.Contains("CPText text \"325\"", s[3]);
        Assert.Contains("[GoShopPanel]", s[3]);
        // Checking the third dump shows the screen was opened by the Nitro tap and not left over
        // from before.
        Assert.DoesNotContain("[GoShopPanel]", s[2]);
    }

    [Fact]
    public void GarageUpgradesArmorForGoldUnlocksSubGunForGemsAndShowsALockedCarsLevel()
    {
        // The player has 1,000 gold and 60 gems: armor costs 100 gold, the side gun's lock costs
        // 50 gems, and the next car is locked until level 20.
        string output = HostRun.Run("wait 5; click LogonPanel MSBtn; wait 1; show; "
            + "sleep 2; click ModifiedShopPanel BigList/0/UPBtn; wait 2; show; "
            + "sleep 1; click ModifiedShopPanel BigList/2/UPBtn; wait 1; click ModifiedShopPanel BigList/2/UnlockWindow/UnlockBtn; wait 2; show; sleep 1; "
            + "click ModifiedShopPanel NextBtn; wait 2; show; scene",
            SavedPlayer(2, 1000, 60, 0));
        string[] s = HostRun.Shows(output);
        Assert.Equal(4, s.Length);
        Assert.Contains("CarNameText text \"Scout\"", s[0]);
        Assert.Contains("BigList/0/UpProgressBar progress 0/15\n  BigList/0/UPBtn button \"100\"", s[0]);
        Assert.Contains("BigList/2/UnlockWindow/UnlockBtn button \"50\"", s[0]);
        Assert.Contains("CPText text \"1,000\"", s[0]);
        Assert.Contains("ZSText text \"60\"", s[0]);
        // The button then shows what the next tap costs.
        Assert.Contains("BigList/0/UpProgressBar progress 1/15\n  BigList/0/UPBtn button \"125\"", s[1]);
        // 1000 - 100 = 900, and the next price is 100 × 1.25 = 125.
        Assert.Contains("CPText text \"900\"", s[1]);
        // The side gun's lock covers its upgrade button: that tap spends nothing, the lock's button spends gems.
        Assert.Contains("error: ModifiedShopPanel/BigList/2/UPBtn is covered by UnlockWindow", output);
        Assert.Contains("CPText text \"900\"", s[2]);
        Assert.DoesNotContain("BigList/2/UnlockWindow", s[2]);
        // Once unlocked, the side gun starts at 0 of 15 with a price of 150, and gems fall from 60
        // to 60 - 50 = 10.
        Assert.Contains("BigList/2/UpProgressBar progress 0/15\n  BigList/2/UPBtn button \"150\"", s[2]);
        Assert.Contains("ZSText text \"10\"", s[2]);
        Assert.Contains("CarNameText text \"Ranger\"", s[3]);
        Assert.Contains("UnlockWindow/LevelText text \"Level 20\"", s[3]);
        // At level 2 the locked car shows neither a buy button nor its part list.
        Assert.DoesNotContain("BuyBtn", s[3]);
        Assert.DoesNotContain("BigList", s[3]);
        // The show model at showpos01 (x 100) moved on to the next car.
        Assert.Contains("Player Car02(Clone) (100, 0, 0)", output);
    }

    [Fact]
    public void AircraftDrawSpendsChipsAndUnlocksAPhaseUpgradeSpendsGoldShortChipsOpenGoShop()
    {
        // Both runs use this folder, so the second run starts from what the first run's draw
        // saved.
        string prefs = SavedPlayer(2, 1000, 10, 50);
        string first = HostRun.Run("wait 5; click LogonPanel ARBtn; wait 1; show; "
            + "click AircraftPanel ItemList/0/UseBtn; wait 6; show; click AircraftPanel LotteryWindow/LotteryOkBtn; wait 5; show; scene",
            prefs);
        string[] s = HostRun.Shows(first);
        Assert.Equal(3, s.Length);
        Assert.Contains("ChipText text \"50\"", s[0]);
        // Five aircraft rows are at phase 0 before the draw.
        Assert.Equal(5, Regex.Matches(s[0], "PhaseIcon loader icon_0").Count);
        // The draw takes all 50 chips.
        Assert.Contains("ChipText text \"0\"", s[1]);
        Assert.Contains("LotteryWindow/LotteryOkBtn button \"OK\"", s[1]);
        // One aircraft has its first phase, and the stand shows it.
        Match drawn = Regex.Match(s[2], @"ItemList/(\d)/PhaseIcon loader icon_1");
        Assert.True(drawn.Success, s[2]);
        Assert.Equal(4, Regex.Matches(s[2], "PhaseIcon loader icon_0").Count);
        string row = drawn.Groups[1].Value;
        // Rows after row 0 map to ids counting from 302000: row 1 is 302000, and row 3 is 302002.
        string id = (302000 + int.Parse(row) - 1).ToString();
        // The stand shows the drawn aircraft's model under that id.
        Assert.Contains($"Player Funnel_{id}(Clone) (100, 0.17, 10)", first);

        string second = HostRun.Run($"wait 5; click LogonPanel ARBtn; wait 1; show; "
            + $"click AircraftPanel ItemList/{row}/UpGradeBtn; wait 2; show; click AircraftPanel ItemList/0/UseBtn; wait 2; show",
            prefs);
        s = HostRun.Shows(second);
        Assert.Equal(3, s.Length);
        // The table's base number is the level-1 price, read from the table rather than written
        // into the test.
        long price = (long)TableManager.Instance.FunnelTable.GetFunnelData(int.Parse(id)).BasicNumber;
        Assert.Contains($"ItemList/{row}/PhaseIcon loader icon_1", s[0]);
        Assert.Contains($"ItemList/{row}/BarList/0/Bar progress 0/5", s[0]);
        // Coins formats the price the way the button prints it.
        Assert.Contains($"ItemList/{row}/UpGradeBtn button\n  ItemList/{row}/UpGradeBtn/ValueText text \"{Coins(price)}\"", s[0]);
        Assert.Contains("CPText text \"1,000\"", s[0]);
        Assert.Contains($"ItemList/{row}/BarList/0/Bar progress 1/5", s[1]);
        // Gold falls by exactly that price.
        Assert.Contains($"CPText text \"{Coins(1000 - price)}\"", s[1]);
        // The second draw, with 0 chips, opens the not-enough screen and changes no phase.
        Assert.Contains("[GoShopPanel]", s[2]);
        Assert.Contains("TypeText text \"Not enough chips\"", s[2]);
        Assert.Equal(4, Regex.Matches(s[2], "PhaseIcon loader icon_0").Count);
    }

    [Fact]
    public void CarBoughtForGemsIsTheNextRunsCarAndTheNextStartsAndALockedOneIsNot()
    {
        // Level 21 is past the second car's level-20 lock, and 120 gems cover its price of 100.
        string prefs = SavedPlayer(21, 0, 120, 0);
        string first = HostRun.Run("wait 5; scene; click LogonPanel MSBtn; wait 1; click ModifiedShopPanel NextBtn; wait 2; show; "
            + "click ModifiedShopPanel UnlockWindow/BuyBtn; wait 2; show; click ModifiedShopPanel OkBtn; wait 1; "
            + "click LogonPanel startBtn; wait 3; scene",
            prefs);
        string[] s = HostRun.Shows(first);
        Assert.Equal(2, s.Length);
        // Before the purchase, the scene holds the first car at the start spot.
        Assert.Contains("Player Car01(Clone) (0, 0, 5.26)", first);
        Assert.Contains("CarNameText text \"Ranger\"", s[0]);
        Assert.Contains("UnlockWindow/BuyBtn button \"100\"", s[0]);
        Assert.Contains("ZSText text \"120\"", s[0]);
        // 120 - 100 = 20 gems are left, and the new car's first part shows a price of 200.
        Assert.Contains("ZSText text \"20\"", s[1]);
        Assert.Contains("BigList/0/UPBtn button \"200\"", s[1]);
        // Cutting at "StartLevel 21" keeps only the run's log, so the first car's earlier
        // placement cannot match; if the marker is missing, Substring throws and the test fails.
        string run = first.Substring(first.IndexOf("StartLevel 21"));
        Assert.Matches(@"Player Car02\(Clone\) \(0, 0, ", run);
        Assert.DoesNotMatch(@"Player Car01\(Clone\) \(0, 0, ", run);

        // Closing on a locked car keeps the owned one.
        string second = HostRun.Run("wait 5; scene; click LogonPanel MSBtn; wait 1; click ModifiedShopPanel NextBtn; wait 2; "
            + "click ModifiedShopPanel OkBtn; wait 1; scene", prefs);
        // The owned second car stands at the start spot both before the shop visit and after
        // closing on the locked third car.
        Assert.Equal(2, Regex.Matches(second, @"Player Car02\(Clone\) \(0, 0, 5.26\)").Count);
        Assert.DoesNotContain("Player Car03(Clone) (0, 0, 5.26)", second);

        // Closed on the last car within its 0.2 s turn and opened again at once: the owned car is
        // shown by name, with both arrows and its three models.
        string far = SavedPlayer(270, 0, 0, 0);
        // Buys and selects the last car directly, then writes the save for the host.
        RoleDataManager.Instance.BuyCar("301013");
        RoleDataManager.Instance.CurCarId = "301013";
        RoleDataManager.Instance.SaveData();
        PlayerPrefs.Save();
        // There is no wait between NextBtn, OkBtn and reopening, so all three land within the 0.2
        // s turn.
        string third = HostRun.Run("wait 5; click LogonPanel MSBtn; wait 1; click ModifiedShopPanel NextBtn; "
            + "click ModifiedShopPanel OkBtn; click LogonPanel MSBtn; wait 1; show; scene", far);
        // Last gives the final ModifiedShopPanel dump, the one taken after reopening.
        Assert.Contains("CarNameText text \"Warlord\"\n  LasrBtn button \"<\"\n  NextBtn button \">\"", HostRun.Last(third, "ModifiedShopPanel"));
        // The three models stand at x 97, 100 and 103 around the show spot at x 100.
        Assert.Contains("Player Car13(Clone) (97, 0, 0)\nPlayer Car14(Clone) (100, 0, 0)\nPlayer Car15(Clone) (103, 0, 0)", third);
    }

    [Fact]
    public void CarPartPricesGrowByTheirOwnRateEachLevelAndTheShownNextPriceStopsAtLevel16()
    {
        FreshPlayer();
        PlayerCarTable cars = TableManager.Instance.PlayerCarTable;
        // Level-1 prices are 100 for armor and the main gun and 150 for the side gun.
        Assert.Equal(100, cars.GetUpgradeDemand("301000", CarAttribute.Armor));
        Assert.Equal(100, cars.GetUpgradeDemand("301000", CarAttribute.MainGun));
        Assert.Equal(150, cars.GetUpgradeDemand("301000", CarAttribute.SubGun));

        RoleDataManager.Instance.LevelUpCar("301000", CarAttribute.Armor);
        RoleDataManager.Instance.LevelUpCar("301000", CarAttribute.Armor);
        // At armor level 3, 100 × 1.25² = 156.25 is cut to 156, and with the flag the next level's
        // price, 100 × 1.25³ ≈ 195.3, becomes 195.
        Assert.Equal(156, cars.GetUpgradeDemand("301000", CarAttribute.Armor));
        Assert.Equal(195, cars.GetUpgradeDemand("301000", CarAttribute.Armor, true));
        // Raising armor leaves the main gun's price unchanged.
        Assert.Equal(100, cars.GetUpgradeDemand("301000", CarAttribute.MainGun));
        RoleDataManager.Instance.LevelUpCar("301000", CarAttribute.MainGun);
        // At level 2 the main gun costs 100 × 1.25 = 125, and with the flag the next price is 156.
        Assert.Equal(125, cars.GetUpgradeDemand("301000", CarAttribute.MainGun));
        Assert.Equal(156, cars.GetUpgradeDemand("301000", CarAttribute.MainGun, true));

        // The sub gun's first raise only unlocks it: its price stays at level 1's.
        RoleDataManager.Instance.LevelUpCar("301000", CarAttribute.SubGun);
        Assert.True(RoleDataManager.Instance.GetCarData("301000").IsBuySubGun);
        Assert.Equal(150, cars.GetUpgradeDemand("301000", CarAttribute.SubGun));
        RoleDataManager.Instance.LevelUpCar("301000", CarAttribute.SubGun);
        // After one real raise: 150 × 1.25 = 187.5, cut to 187.
        Assert.Equal(187, cars.GetUpgradeDemand("301000", CarAttribute.SubGun));

        for (int i = 0; i < 13; i++)
        {
            RoleDataManager.Instance.LevelUpCar("301000", CarAttribute.Armor);
        }
        // 3 + 13 = 16.
        Assert.Equal(16, RoleDataManager.Instance.GetCarData("301000").ArmorLevel);
        long top = (long)(Mathf.Pow(1.25f, 15) * 100);
        // At level 16 the exponent stops at 15, so the current price and the shown next price are
        // both 100 × 1.25^15.
        Assert.Equal(top, cars.GetUpgradeDemand("301000", CarAttribute.Armor));
        Assert.Equal(top, cars.GetUpgradeDemand("301000", CarAttribute.Armor, true));

        // The sub gun's gem price, 100 for an unknown car.
        Assert.Equal(80, cars.GetSubGDiamond("301001"));
        Assert.Equal(100, cars.GetSubGDiamond("999"));
    }

    [Fact]
    public void WorkshopPriceGrowsByLevelAndPropsUnlockAtTheirLevel()
    {
        FreshPlayer();
        PropTable props = TableManager.Instance.PropTable;
        // Level 1 costs 300, level 3 costs 300 × 1.25² = 468.75, cut to 468, and prop 303003
        // starts at 2,000.
        Assert.Equal(300, props.CountLevelUpGold("303101", 1));
        Assert.Equal(468, props.CountLevelUpGold("303101", 3));
        Assert.Equal(2000, props.CountLevelUpGold("303003", 1));
        Assert.Equal(10, props.GetMaxLevel("303101"));
        // An id not in the table reports a maximum of 1.
        Assert.Equal(1, props.GetMaxLevel("999"));

        // The fresh player's level is too low for 303105. At level 2 it unlocks, while 303003
        // stays locked.
        Assert.False(props.PropIsUnlock("303105"));
        RoleDataManager.Instance.CurLevel = 2;
        Assert.True(props.PropIsUnlock("303105"));
        Assert.False(props.PropIsUnlock("303003"));

        // A prop never raised is at level 1; the first raise makes it 2.
        Assert.Equal(1, RoleDataManager.Instance.GetWorkShopLevel("303101"));
        RoleDataManager.Instance.LevelUpWorkShop("303101");
        Assert.Equal(2, RoleDataManager.Instance.GetWorkShopLevel("303101"));
    }

    [Fact]
    public void AFunnelsDrawRaisesItsPhaseGoldRaisesItsLevelAndItsPriceFollowsTheLevel()
    {
        FreshPlayer();
        FunnelTable funnels = TableManager.Instance.FunnelTable;
        Assert.False(RoleDataManager.Instance.IsHaveFunnel("302000"));
        // Not owned: phase 0, and a level raise is not kept.
        RoleDataManager.Instance.LevelUpFunnel("302000");
        // On an aircraft not owned, LevelUpFunnel keeps nothing: the phase stays 0 and the level
        // stays 1.
        Assert.Equal(0, RoleDataManager.Instance.GetFunnelInfoData("302000").Phase);
        Assert.Equal(1, RoleDataManager.Instance.GetFunnelInfoData("302000").Level);

        // AddFunnel returns the stored info object, so later checks on data see the manager's
        // changes.
        FunnelInfoData data = RoleDataManager.Instance.AddFunnel("302000");
        Assert.True(RoleDataManager.Instance.IsHaveFunnel("302000"));
        Assert.Equal(1, data.Phase);
        Assert.Equal(1, data.Level);
        Assert.Equal(500, funnels.GetUpgradeDemand(302000));
        RoleDataManager.Instance.LevelUpFunnel("302000");
        Assert.Equal(2, data.Level);
        // At level 2 the price is 500 × 1.08 = 540, and the flag gives the same 540.
        Assert.Equal(540, funnels.GetUpgradeDemand(302000));
        Assert.Equal(540, funnels.GetUpgradeDemand(302000, true));
        // Adding an aircraft already owned raises its phase, not its level.
        Assert.Equal(2, RoleDataManager.Instance.AddFunnel("302000").Phase);
        Assert.Equal(2, data.Level);

        // The shown price's level stops at LevelMax (50).
        data.Level = 60;
        // Level 60 is priced as level 50.
        Assert.Equal((long)(Mathf.Pow(1.08f, 50) * 500), funnels.GetUpgradeDemand(302000, true));

        // All unlocked only when every aircraft reached phase 10.
        for (int i = 0; i < 8; i++)
        {
            RoleDataManager.Instance.AddFunnel("302000");
        }
        // 2 + 8 = 10.
        Assert.Equal(10, data.Phase);
        // One aircraft at phase 10 is not enough.
        Assert.False(funnels.IsAllUnlock());
        foreach (string id in funnels.Table.Keys)
        {
            // Raises every aircraft in the table to phase 10, and the first AddFunnel on one not
            // owned gives it phase 1.
            while (RoleDataManager.Instance.GetFunnelInfoData(id).Phase < 10)
            {
                RoleDataManager.Instance.AddFunnel(id);
            }
        }
        Assert.True(funnels.IsAllUnlock());
    }
}
