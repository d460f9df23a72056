// The tables: loading every table, reading rows, chest picks and rolls, level and chapter maths.
using BaseClass;
using UnityEngine;
using Xunit;

/// <summary>
/// xUnit makes a new instance for each test, so the constructor runs before every test. The tables
/// and role data are shared singletons, and AssemblyInfo turns off parallel runs, so tests never
/// touch them at the same time.
/// </summary>
public class DataTests
{
    /// <summary>
    /// This is the shared singleton, so tables a test replaces or edits, such as chestTable.Table
    /// or MapLevelTable, stay on it. Init runs again in the next test's constructor.
    /// </summary>
    private readonly TableManager _tables = Singleton<TableManager>.Instance;

    public DataTests()
    {
        Fixture.FreshSave();
        _tables.Init();
        // Several tests depend on starting at level 1, including the chest bounds computed from
        // GetCarLevel10(1) and GetRandomSpecial returning null.
        RoleDataManager.Instance.CurLevel = 1;
    }

    [Fact]
    public void EveryTableLoadsTheRowsItsJobsLookUp()
    {
        PlayerCarTable cars = _tables.PlayerCarTable;
        Assert.Equal(301000, cars.fristCarid);
        Assert.True(cars.endCarid > cars.fristCarid);
        // The model prefab named by car 301000's model id must exist as a resource, or this load
        // gives null.
        Assert.NotNull(Resources.Load<GameObject>("Prefab/PlayerCarModelPrefab/" + cars.GetModelId("301000")));

        // Every FunnelType value must have bullet ids, and every PropType value, used as an id,
        // must have a prop row.
        foreach (EnumConfig.FunnelType funnel in Enum.GetValues(typeof(EnumConfig.FunnelType)))
        {
            Assert.NotEmpty(_tables.FunnelTable.GetBulletId((int)funnel));
        }
        foreach (EnumConfig.PropType prop in Enum.GetValues(typeof(EnumConfig.PropType)))
        {
            Assert.NotNull(_tables.PropTable.GetProData(((int)prop).ToString()));
        }
        Assert.NotNull(_tables.PropTable.GetProData("303000"));

        // Levels 1 and 21 are checked so the car and obstacle lookups run for two different
        // levels.
        foreach (int level in new[] { 1, 21 })
        {
            Assert.NotNull(cars.GetData(_tables.MapLevelTable.GetCurCarId(level)));
            foreach (string obstacle in _tables.MapLevelTable.GetObstacleId(level))
            {
                Assert.NotNull(_tables.ObstacleTable.GetUseLine(obstacle));
            }
        }

        Assert.True(_tables.ShopTable.IdList.Count >= 15);
        Assert.NotNull(_tables.ShopTable.GetShopData(_tables.ShopTable.IdList[0]));

        // GetRandomBox falls back to 700000, and each chest type 0-3 has a box.
        Assert.NotNull(_tables.chestTable.GetChestData("700000"));
        Assert.Equal(new[] { 0, 1, 2, 3 }, _tables.chestTable.Table.Values.Select(c => c.Type).Distinct().OrderBy(t => t));

        // SetHpData(20) must leave CurEnemyHpData set.
        _tables.EnemyHpTable.SetHpData(20);
        Assert.NotNull(_tables.EnemyHpTable.CurEnemyHpData);
        // At least one Type 0 job must be open by level 1.
        Assert.Contains(_tables.JobTable.Table.Values, j => j.Type == 0 && j.Level <= 1);

        LanguageTable language = _tables.LanguageTable;
        string english = language.GetString("10000", SystemLanguage.English);
        string chinese = language.GetString("10000", SystemLanguage.ChineseSimplified);
        Assert.NotEmpty(english);
        Assert.NotEmpty(chinese);
        Assert.NotEqual(english, chinese);
        // After SetLanguage(Chinese), the one-argument GetString returns the traditional-Chinese
        // text. Switching back to English returns the English text.
        language.SetLanguage(SystemLanguage.Chinese);
        Assert.Equal(language.GetString("10000", SystemLanguage.ChineseTraditional), language.GetString("10000"));
        language.SetLanguage(SystemLanguage.English);
        Assert.Equal(english, language.GetString("10000"));
    }

    [Fact]
    public void RandomBoxIsAWeightedPickThatNeverPicksZeroWeight()
    {
        ChestTable chests = _tables.chestTable;
        // The real rows are replaced by three rows weighted 0, 1 and 3.
        chests.Table = new Dictionary<string, GiftBoxData>
        {
            ["none"] = new GiftBoxData { Id = "none", Probability = 0 },
            ["one"] = new GiftBoxData { Id = "one", Probability = 1 },
            ["three"] = new GiftBoxData { Id = "three", Probability = 3 },
        };
        // A fixed seed makes the 4000 draws the same on every run.
        UnityEngine.Random.InitState(11);
        Dictionary<string, int> wins = new Dictionary<string, int> { ["none"] = 0, ["one"] = 0, ["three"] = 0 };
        for (int i = 0; i < 4000; i++)
        {
            wins[chests.GetRandomBox()]++;
        }
        Assert.Equal(0, wins["none"]);
        // The weights 1 and 3 out of 4 expect about 1000 and 3000 wins. Each is checked within
        // 150.
        Assert.InRange(wins["one"], 850, 1150);
        Assert.InRange(wins["three"], 2850, 3150);

        chests.Table.Clear();
        // An empty table falls back to "700000".
        Assert.Equal("700000", chests.GetRandomBox());
    }

    [Fact]
    public void ChestRollsStayWithinMinAndMaxWithMoneyPerMilleOfTheCar()
    {
        RoleDataManager role = RoleDataManager.Instance;
        ChestTable chests = _tables.chestTable;
        // Entries are id:amount. For 50001 the amount is per mille of the car value, so 250 means
        // a quarter of it. Entries 50003 and 50002 keep their numbers.
        chests.Table["test"] = new GiftBoxData
        {
            Id = "test", Name = "10450", Type = 3,
            Minimum = new List<string> { "50001:250", "50003:10", "50002:5" },
            Maximum = new List<string> { "50001:500", "50003:12", "50002:15" },
        };
        long car = _tables.PlayerCarTable.GetCarLevel10(1);
        List<long[]> min = chests.GetChestMinData("test");
        List<long[]> max = chests.GetChestMaxData("test");
        // For example, a car value of 1000 would give a minimum of 250 and a maximum of 500 for
        // 50001.
        Assert.Equal(new[] { 50001L, (long)(car * 0.25f) }, min[0]);
        Assert.Equal(new[] { 50001L, (long)(car * 0.5f) }, max[0]);
        Assert.Equal(new[] { 50003L, 10L }, min[1]);
        Assert.Equal(new[] { 50003L, 12L }, max[1]);
        Assert.Equal(new[] { 50002L, 15L }, max[2]);
        // An unknown chest id gives an empty list, not null.
        Assert.Empty(chests.GetChestMinData("missing"));

        // Diamonds gain one per two chapters: level 41 is chapter 3.
        role.CurLevel = 41;
        Assert.Equal(16L, chests.GetChestMaxData("test")[2][1]);
        // The level goes back to 1 so the rolls below use the same bounds as min and max.
        role.CurLevel = 1;

        UnityEngine.Random.InitState(5);
        HashSet<long> chips = new HashSet<long>();
        for (int i = 0; i < 200; i++)
        {
            // Every roll must keep the name id and stay within the bounds for 50001.
            // RewardRangeDic must hold the 50003 range [10, 12].
            ChestData roll = role.UpdateChestData("test");
            Assert.Equal("10450", roll.NameID);
            Assert.InRange(roll.ChestDataDic["50001"], min[0][1], max[0][1]);
            Assert.Equal(new List<long> { 10, 12 }, roll.RewardRangeDic["50003"]);
            chips.Add(roll.ChestDataDic["50003"]);
        }
        // Across 200 seeded rolls, 10, 11 and 12 all appear, so both ends of the range can be
        // rolled.
        Assert.Equal(new long[] { 10, 11, 12 }, chips.OrderBy(c => c));
    }

    [Fact]
    public void LevelsMapToChapterIndexCarAndRewards()
    {
        // A two-row map is used, so these results depend only on the rows set here.
        MapLevelTable map = new MapLevelTable();
        map.Table = new Dictionary<string, MapLevelData>
        {
            ["202000"] = new MapLevelData
            {
                Id = "202000", Complete = 10, UseCar = "301000", RewardPassage = "301001",
                RewardLevel = new List<string> { "50001:500", "50002:150:200" },
            },
            ["202001"] = new MapLevelData
            {
                Id = "202001", Complete = 20, UseCar = "301001", RewardPassage = "0",
                RewardLevel = new List<string> { "50001:500", "50002:100:200" },
            },
        };
        _tables.MapLevelTable = map;

        // The asserted values fit chapters of twenty levels. Level 20 is index 19 of chapter 1,
        // and level 21 starts chapter 2 at index 0.
        Assert.Equal((0, 19, 0), (map.GetLevelIndexInChapter(1), map.GetLevelIndexInChapter(20), map.GetLevelIndexInChapter(21)));
        // Level 45 falls in chapter 3 even though only two rows exist.
        Assert.Equal((1, 1, 2, 3), (map.GetCurChapter(1), map.GetCurChapter(20), map.GetCurChapter(21), map.GetCurChapter(45)));
        Assert.Equal("301000", map.GetCurCarId(20));
        Assert.Equal("301001", map.GetCurCarId(21));
        // A level past the last chapter uses the last row's car.
        Assert.Equal("301001", map.GetCurCarId(100)); // past the last chapter: the last one
        // Chapter one's distance rises 0.35 per level, from 3 at level 1 to 6.5 at level 11 and
        // 9.65 at level 20. Chapter two starts at 12 and rises 0.4 per level, reaching 13.6 at
        // level 25.
        Assert.Equal(3f, map.GetCompleteMile(1), 3);
        Assert.Equal(6.5f, map.GetCompleteMile(11), 3);
        Assert.Equal(12f, map.GetCompleteMile(21), 3);
        Assert.Equal(9.65f, map.GetCompleteMile(20), 3);
        Assert.Equal(13.6f, map.GetCompleteMile(25), 3);
        // Only the last level of a chapter gives its RewardPassage car. Other levels give "", and
        // so does level 40, whose row has RewardPassage "0".
        Assert.Equal(("301001", "", "", ""), (map.GetUnlockCar(20), map.GetUnlockCar(19), map.GetUnlockCar(40), map.GetUnlockCar(1)));

        long car = _tables.PlayerCarTable.GetData("301000").Reward_Level;
        List<int[]> last = map.GetLevComReward(20);
        // The chapter's last level pays half the car's Reward_Level in 50001, then the 50002 and
        // 50004 amounts asserted.
        Assert.Equal(new[] { new[] { 50001, (int)(car * 0.5f) }, new[] { 50002, 30 }, new[] { 50004, 1 } }, last);

        // Two normal levels in a row give one diamond and one chip reward between them.
        UnityEngine.Random.InitState(3);
        List<int[]> first = map.GetLevComReward(1);
        List<int[]> second = map.GetLevComReward(2);
        // The 50001 share grows by one per mille per level: 50 at level 1, 51 at level 2.
        Assert.Equal(new[] { 50001, (int)(car * (50 / 1000f)) }, first[0]);
        Assert.Equal(new[] { 50001, (int)(car * (51 / 1000f)) }, second[0]);
        Assert.Equal(new[] { 50004, 1 }, first[2]);
        Assert.Equal(new[] { 50004, 1 }, second[2]);
        int[][] extra = { first[1], second[1] };
        // Between the two levels, exactly one reward is 50002 with 3, and exactly one is 50003
        // with 1 or 2.
        Assert.Single(extra, r => r[0] == 50002 && r[1] == 3);
        Assert.Single(extra, r => r[0] == 50003 && r[1] >= 1 && r[1] <= 2);
    }

    [Fact]
    public void TableRowsWithEmptyCellsAreReadAndOnlyAllEmptyRowsStayEmpty()
    {
        LanguageData language = new LanguageData();
        // A null cell is read as null, and the row is not empty.
        language.DeSerialize(new object[] { "10000", null, "ok", "Go" });
        Assert.Equal((false, null, "Go"), (language.IsEmpty, language.ChineseSimplified, language.English));

        ShopData shop = new ShopData();
        shop.DeSerialize(new object[] { "0", "10100", null, "", "1", "2", null, "0", "100", "", "", "", "" });
        // A null or empty Cost reads as 0, and "100" reads as 100 Coins.
        Assert.Equal(("0", null, 0f, 100), (shop.Id, shop.Des, shop.Cost, shop.Coins));

        RpgData rpg = new RpgData();
        rpg.DeSerialize(new object[] { "t", "1:2", null, null, null, null });
        _tables.RpgTable.Table["t"] = rpg;
        // The "1:2" cell yields one list: 1, 2 and then -2.
        Assert.Equal(new List<float> { 1f, 2f, -2f }, Assert.Single(_tables.RpgTable.GetAllRpg("t")));

        RpgData none = new RpgData();
        none.DeSerialize(new object[6]);
        // Only a row whose cells are all null counts as empty.
        Assert.True(none.IsEmpty);
    }

    [Fact]
    public void RandomSpecialPropIsOneOfTheUnlockedSpecials()
    {
        // At level 1 no special prop is unlocked, so the pick is null.
        Assert.Null(_tables.PropTable.GetRandomSpecial());
        RoleDataManager.Instance.CurLevel = 30;
        var picked = new HashSet<string>();
        for (int i = 0; i < 50; i++)
        {
            picked.Add(_tables.PropTable.GetRandomSpecial().Id);
        }
        // At level 30, fifty picks give exactly 303003 and 303004, and nothing else.
        Assert.Equal(new[] { "303003", "303004" }, picked.OrderBy(id => id));
    }
}
