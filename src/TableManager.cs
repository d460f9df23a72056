/// <summary>
/// Holds every data table. All fields are null until Init runs, and RoleDataManager.Init already
/// uses LanguageTable, so this Init must come first.
/// </summary>
public class TableManager : BaseClass.Singleton<TableManager>
{
    public PlayerCarTable PlayerCarTable;
    public ObstacleTable ObstacleTable;
    public FunnelTable FunnelTable;
    public LanguageTable LanguageTable;
    public MapLevelTable MapLevelTable;
    public RpgTable RpgTable;
    public PropTable PropTable;
    public EnemyHpTable EnemyHpTable;
    public JobTable JobTable;
    public ShopTable ShopTable;
    public ChestTable chestTable;
    public void Init()
    {
        PlayerCarTable = new PlayerCarTable();
        ObstacleTable = new ObstacleTable();
        FunnelTable = new FunnelTable();
        LanguageTable = new LanguageTable();
        MapLevelTable = new MapLevelTable();
        RpgTable = new RpgTable();
        PropTable = new PropTable();
        EnemyHpTable = new EnemyHpTable();
        JobTable = new JobTable();
        ShopTable = new ShopTable();
        chestTable = new ChestTable();
    }
}
