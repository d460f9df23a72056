namespace EnumConfig
{
    /// <summary>
    /// Currency ids; the numbers are the reward ids of the tables.
    /// </summary>
    public enum CurrencyType
    {
        Null = 0,
        Gold = 50001,
        Diamond = 50002,
        Chip = 50003,
        Gasoline = 50004,
    }

    public enum GameState
    {
        Normal,
        ClickStart,
        InGame,
        GamePause,
        ResumeWait,
        WaitComplete,
        GameEnd,
        GameComplete,
    }

    /// <summary>
    /// Values are PropInfo ids: an empty prop id looks up the prop by its type's number.
    /// </summary>
    public enum PropType
    {
        Currency = 303100,
        AtkHit = 303101,
        Funnel = 303102,
        HpBag = 303103,
        Magnet = 303104,
        Nitrogen = 303105,
        Mission = 303106,
        Special = 303107,
    }

    /// <summary>
    /// Values are FunnelInfo ids.
    /// </summary>
    public enum FunnelType
    {
        FollowFunnel = 302000,
        LaserFunnel = 302001,
        CutLaserFunnel = 302002,
        ArmorFunnel = 302003,
        BoomFunnel = 302004,
    }

    public enum CarAttribute
    {
        Armor,
        MainGun,
        SubGun,
    }

    /// <summary>
    /// DOTween ids.
    /// </summary>
    public enum DoTweenId
    {
        MouseUp,
        TextTween,
        CarChangeRotate,
        FunnelChangeRotate,
        CutLaserMove,
        NitrogenCamMoveX,
        NitrogenCamMoveZ,
    }
}
