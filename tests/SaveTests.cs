// The player's saved progress: currencies, fuel recovery, and reloading what was saved.
using BaseClass;
using Xunit;
using Cur = EnumConfig.CurrencyType;

/// <summary>
/// xUnit builds a new SaveTests for each Fact, so the constructor's fresh save runs before every
/// test in this class.
/// </summary>
public class SaveTests
{
    /// <summary>
    /// Both managers are process-wide singletons shared by every test, so only the constructor's
    /// fresh save keeps one test's balances out of the next.
    /// </summary>
    private readonly RoleDataManager _role = RoleDataManager.Instance;
    private readonly GasolineCountManager _gas = Singleton<GasolineCountManager>.Instance;

    /// <summary>
    /// These three steps run in this order before every test.
    /// </summary>
    public SaveTests()
    {
        Fixture.FreshSave();
        Fixture.Timer();
        Fixture.GameData(); // a new player: gold 0, diamonds 10, fuel 5 of 5
    }

    [Fact]
    public void GainsOfGoldAreScaledAndSpendingRefusesWhenShort()
    {
        UIManager.Instance.OpenWindow(UiEnum.TopPanel, UiLayer.MiddleHigh, UiPackageEnum.LogonPackge);
        UIManager.Instance.OpenWindow(UiEnum.LogonPanel, UiLayer.Low, UiPackageEnum.LogonPackge);
        // GoldScale multiplies gold gains only: 100 becomes 300, while the 5 diamonds are added as
        // they are, giving 10 + 5 = 15.
        _role.GoldScale = 3;
        _role.AddCurrency(Cur.Gold, 100);
        _role.AddCurrency(Cur.Diamond, 5);
        Assert.Equal((300L, 15), (_role.Gold, _role.Diamond));

        // Spending is not scaled: 300 - 50 = 250, and the call returns true.
        Assert.True(_role.UseCurrency(Cur.Gold, 50));
        Assert.Equal(250L, _role.Gold);

        // 16 is more than the 15 held, so the call returns false, takes nothing and opens
        // GoShopPanel instead.
        Assert.False(_role.UseCurrency(Cur.Diamond, 16));
        Assert.Equal(15, _role.Diamond);
        Assert.True(UIManager.Instance.IsWindowOpen(UiEnum.GoShopPanel));
        // UIManager outlives the test, so the opened window is closed here rather than left open
        // for the next Fact.
        UIManager.Instance.CloseWindow(UiEnum.GoShopPanel);

        // A loss larger than the stock stops at zero: 5 - 8 gives 0, not -3.
        _role.AddCurrency(Cur.Gasoline, -8);
        Assert.Equal(0, _role.CurGasoline);
    }

    [Fact]
    public void InitReloadsWhatWasSaved()
    {
        // A type-3 chest whose chip count is rolled between 10 and 30; that roll must come back
        // unchanged after Init.
        Singleton<TableManager>.Instance.chestTable.Table["test"] = new GiftBoxData
        {
            Id = "test", Name = "10453", Type = 3,
            Minimum = new List<string> { "50003:10" },
            Maximum = new List<string> { "50003:30" },
        };
        _role.AddCurrency(Cur.Chip, 7);
        _role.CurLevel = 4;
        _role.LevelUpCar("301000", EnumConfig.CarAttribute.MainGun);
        _role.LevelUpCar("301000", EnumConfig.CarAttribute.SubGun); // the first one only unlocks it
        _role.LevelUpCar("301000", EnumConfig.CarAttribute.SubGun);
        _role.AddStartProp("303000", 2);
        _role.LevelUpWorkShop("303100");
        _role.AddFunnel("FollowFunnel");
        _role.AddChestData("test");
        _role.AddChestData("test");
        // The second chest's roll is read before Init so it can be compared with the reloaded one.
        long rolled = _role.GetChestData(3)[1].ChestDataDic["50003"];
        // The object from before Init is kept to show that Init builds new car data from the save
        // instead of keeping this one.
        CarData before = _role.GetCarData("301000");

        _role.Init();

        CarData car = _role.GetCarData("301000");
        Assert.NotSame(before, car);
        // The main gun goes from 1 to 2, the side gun's second raise takes it from 1 to 2, and
        // armor was never raised and stays at 1.
        Assert.Equal((2, true, 2, 1), (car.MainGunLevel, car.IsBuySubGun, car.SubGunLevel, car.ArmorLevel));
        Assert.Equal((7, 4), (_role.Chip, _role.CurLevel));
        Assert.Equal(2, _role.GetStartPropNum("303000"));
        Assert.Equal(2, _role.GetWorkShopLevel("303100"));
        Assert.Equal(1, _role.GetFunnelInfoData("FollowFunnel").Phase);
        Assert.Equal(2, _role.GetChestData(3).Count);
        Assert.Equal(rolled, _role.GetChestData(3)[1].ChestDataDic["50003"]);
    }

    [Fact]
    public void FuelRecoversFromTheSavedFullTime()
    {
        // Times are in milliseconds, so this is one minute.
        long minute = 60000; // a unit comes back each 30 minutes

        // Full time passed: the tank is full, a stock above max is kept.
        SaveFullTime(Global.GetTime() - 1000);
        // A full time one second in the past means every missing unit has come back, so Init fills
        // 1 up to the maximum of 5 and nothing is left to wait for.
        _role.CurGasoline = 1;
        _role.Init();
        Assert.Equal(5, _role.CurGasoline);
        Assert.Equal(0, _gas.GetNextRecoverTime());
        // Init does not cut a stock above the maximum down to it.
        _role.CurGasoline = 7;
        _role.Init();
        Assert.Equal(7, _role.CurGasoline);

        // 70 minutes to full: three units are missing and the next comes in 10 minutes.
        SaveFullTime(Global.GetTime() + 70 * minute);
        // With 30 minutes per unit, 70 minutes to full means ceil(70 / 30) = 3 missing units, so 5
        // - 3 = 2. The next unit arrives after 70 - 2 × 30 = 10 minutes, and the range allows 5 s
        // for time passing since the save.
        _role.Init();
        Assert.Equal(2, _role.CurGasoline);
        Assert.InRange(_gas.GetNextRecoverTime(), 10 * minute - 5000, 10 * minute);
        // After this Init, recovery reads as off, and setting the stock through CurGasoline is
        // what turns it on.
        Assert.False(_gas.GetIsRecover());
        _role.CurGasoline = 1;
        Assert.True(_gas.GetIsRecover());
    }

    [Fact]
    public void SpendingAndGainingFuelMoveTheFullTime()
    {
        // Starts from a full tank so each change below is measured from now.
        SaveFullTime(Global.GetTime() - 1000);
        _role.Init();
        long r = _gas.RecoverTime;
        long now = Global.GetTime();

        // From full, spending one unit puts the full time one recovery period ahead, and the 2000
        // ms upper slack covers time passing during the test.
        _role.AddCurrency(Cur.Gasoline, -1);
        Assert.InRange(_role.GasolineFullTime, now + r, now + r + 2000);
        // Each further unit spent adds one more period: now + 2r.
        _role.AddCurrency(Cur.Gasoline, -1);
        Assert.InRange(_role.GasolineFullTime, now + 2 * r, now + 2 * r + 2000);
        // Gaining a unit takes one period off again.
        _role.AddCurrency(Cur.Gasoline, 1);
        Assert.InRange(_role.GasolineFullTime, now + r, now + r + 2000);
        // The full time is written to the save as a decimal string under the key that SaveFullTime
        // writes and Init reads.
        Assert.Equal(_role.GasolineFullTime.ToString(), LocalDataTool.GetSecretString("GasolineFullTime"));
        _role.AddCurrency(Cur.Gasoline, 1);
        Assert.Equal(5, _role.CurGasoline);
        // Back at 5 of 5, the full time falls to now.
        Assert.InRange(_role.GasolineFullTime, now, now + 2000);
    }

    /// <summary>
    /// Writes the save key that Init reads to work out how much fuel has recovered.
    /// </summary>
    private static void SaveFullTime(long time)
    {
        LocalDataTool.SetSecretString("GasolineFullTime", time.ToString());
    }
}
