/// <summary>
/// For a new normal mission, RefreshTime is the table duration in seconds. After completion, or for
/// a special mission, it is a millisecond timestamp.
/// </summary>
public abstract class MissionData
{
    public string Id; // ID
    public string NameId; // 标题
    public string DecId; // 描述文字
    public int Type; // 任务类型
    public int Pro; // 进度
    public int Quest; // 长度
    public long RefreshTime; // 刷新时间时间戳
}

// 普通任务
public class NormalMission : MissionData
{
    public int QuestType; // 玩家挑战类型
    public bool IsCompleted; // 是否已完成
}

// 特殊任务
public class SpecialMission : MissionData
{
    public string CollectPropId; // 收集道具

    // 完成此任务即可解锁下一个
    public string NextMissionId;
    /// <summary>
    /// CompleteSMission keeps TotalPro between 0 and TotalNum - 1.
    /// </summary>
    public int TotalPro;
    public int TotalNum;
    
    public bool IsCompleteAll;
}
