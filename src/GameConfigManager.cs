/*
 * Holds game-wide flags and tuning values, and tracks the current and previous game state.
 * ChangeGameState saves the old state before switching and opens or closes UI panels only for the
 * expected transitions, such as Normal to ClickStart to InGame. The other methods only read state:
 * they test membership in a set of game states, whether a transform has left the play area, and
 * whether two transforms are within magnet reach.
 */
using BaseClass;
using UnityEngine;
using XChange;

/// <summary>
/// 全局信息管理器
/// </summary>
public class GameConfigManager : Singleton<GameConfigManager>
{
    /// <summary>
    /// This or IsInSpecial must be true before CheckIsNextToMagnet reports anything in range.
    /// </summary>
    public bool IsHaveMagnet;

    public bool IsInSpecial;

    public bool IsInNitrogen;

    /// <summary>
    /// 当前游戏状态
    /// </summary>
    public EnumConfig.GameState CurGameState;
    /// <summary>
    /// Set by ChangeGameState to the state being replaced, so the switch there can react to where
    /// the game came from.
    /// </summary>
    public EnumConfig.GameState LastGameState;

    /// <summary>
    /// 氮气加速摄像机位置
    /// </summary>
    public Vector3 CameraNitrogenPos = new Vector3(0, 8.07f, -7.79f);

    public Vector3 CameraStartPos = new Vector3(0, 7.6f, -6.35f);

    /// <summary>
    /// 吸附磁力范围
    /// </summary>
    public float MagnetDis = 2.0f;

    /// <summary>
    /// 角色出场停留位置
    /// </summary>
    public float FullShowPosZ = 30f;

    /// <summary>
    /// 车辆基础移动速度
    /// </summary>
    public Vector3 BaseSpeed = new Vector3(0, 0, -0.18f);
    public Vector3 EnemyCarSpeed = new Vector3(0, 0, -0.12f);

    /// <summary>
    /// 车辆基础角度
    /// </summary>
    public Quaternion BaseRotation = Quaternion.Euler(-90, 0, 0);

    /// <summary>
    /// 摄像机FOV
    /// </summary>
    public float CameraFOV = 57;

    /// <summary>
    /// Play-area bounds for CheckIsOutScreen: z from -3 to 40 and x from -10 to 10, with a value
    /// exactly on a bound still counted as inside.
    /// </summary>
    private float _downMaxDistance = -3;
    private float _upMaxDistance = 40;
    private float _leftMaxDistance = -10;
    private float _rightMaxDistance = 10;

    public void Init()
    {
        Application.targetFrameRate = 60;
    }

    private float GetValue(float start, float end, float scale)
    {
        // Extrapolates from start away from end: start 2, end 4 and scale 0.5 give 2 - 0.5 * 2 =
        // 1.
        return start - scale * (end - start);
    }
    
    public void ChangeGameState(EnumConfig.GameState state)
    {
        // The previous state is saved before it is overwritten, so setting the same state twice
        // makes LastGameState equal to it and the guarded transitions below do nothing.
        LastGameState = CurGameState;
        CurGameState = state;
        switch (state)
        {
            case EnumConfig.GameState.Normal:
                // Only a return from a finished game rebuilds the lobby panels and reinitializes
                // GameController; entering Normal from any other state changes no UI.
                if (LastGameState == EnumConfig.GameState.GameEnd || LastGameState == EnumConfig.GameState.GameComplete)
                {
                    UIManager.Instance.CloseWindow(UiEnum.PlayingPanel);
                    UIManager.Instance.OpenWindow(UiEnum.LogonPanel, UiLayer.Low, UiPackageEnum.Null);
                    UIManager.Instance.OpenWindow(UiEnum.TopPanel, UiLayer.MiddleHigh, UiPackageEnum.Null);
                    GameController.Instance.Init();
                }
                break;
            case EnumConfig.GameState.ClickStart:
                if (LastGameState == EnumConfig.GameState.Normal)
                {
                    GameController.Instance.StartGame();
                    UIManager.Instance.CloseWindow(UiEnum.LogonPanel);
                    UIManager.Instance.CloseWindow(UiEnum.TopPanel);
                    UIManager.Instance.OpenWindow(UiEnum.PreparePanel, UiLayer.Low, UiPackageEnum.PreparePackage);
                }
                break;
            case EnumConfig.GameState.InGame:
                if (LastGameState == EnumConfig.GameState.ClickStart)
                {
                    UIManager.Instance.CloseWindow(UiEnum.PreparePanel);
                    UIManager.Instance.OpenWindow(UiEnum.PlayingPanel, UiLayer.Low, UiPackageEnum.PlayingPackage);
                }
                break;
            case EnumConfig.GameState.GamePause:
                break;
            case EnumConfig.GameState.ResumeWait:
                break;
            case EnumConfig.GameState.GameEnd:
                // Runs on every entry to GameEnd, whatever the prior state.
                SoundService.sharedInstance.PlayCilp(SoundType.Fight_again);
                UIManager.Instance.CloseWindow(UiEnum.PausePanel);
                break;
            case EnumConfig.GameState.GameComplete:
                break;
        }
    }

    public bool CheckGameState(EnumConfig.GameState state) 
    {
        return CurGameState == state;
    }

    public bool CheckGameState(EnumConfig.GameState state1, EnumConfig.GameState state2) 
    {
        return CurGameState == state1 || CurGameState == state2;
    }

    public bool CheckGameState(EnumConfig.GameState state1, EnumConfig.GameState state2, EnumConfig.GameState state3) 
    {
        return CurGameState == state1 || CurGameState == state2 || CurGameState == state3;
    }

    public bool CheckGameState(EnumConfig.GameState[] states) 
    {
        for (int i = 0; i < states.Length; i++)
        {
            if (CurGameState == states[i])
            {
                return true;
            }
        }
        return false;
    }

    public bool IsInGame()
    {
        // ResumeWait, GameEnd, GameComplete and Normal are not counted as in game.
        EnumConfig.GameState[] states = new EnumConfig.GameState[4] { EnumConfig.GameState.ClickStart, EnumConfig.GameState.InGame, EnumConfig.GameState.GamePause,EnumConfig.GameState.WaitComplete };
        return CheckGameState(states);
    }

    /// <summary>
    /// topOrDown 0 tests only the top bound, 1 only the bottom bound and 2 either; the x bounds
    /// apply for any value. For example, z = 41 with topOrDown 1 is inside unless x is out of
    /// range.
    /// </summary>
    public bool CheckIsOutScreen(Transform transform, int topOrDown) 
    {
        if (transform.position.z > _upMaxDistance && topOrDown == 0)
        {
            return true;
        }
        if (transform.position.z < _downMaxDistance && topOrDown == 1)
        {
            return true;
        }
        if (transform.position.z > _upMaxDistance || transform.position.z < _downMaxDistance)
        {
            if (topOrDown == 2)
            {
                return true;
            }
        }
        if (transform.position.x > _rightMaxDistance || transform.position.x < _leftMaxDistance)
        {
            return true;
        }

        return false;
    }

    public bool CheckIsNextToMagnet(Transform transform1, Transform transform2) 
    {
        if (!IsHaveMagnet && !IsInSpecial)
        {
            return false;
        }
        // The test is inclusive: a distance of exactly 2.0 counts as next to the magnet.
        return (transform1.position - transform2.position).magnitude <= MagnetDis;
    }
}
