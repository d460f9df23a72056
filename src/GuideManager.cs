/*
 * Runs step-by-step tutorial overlays and remembers which tutorials the player has already been
 * shown. Callers ask CheckIsGuide whether a guide may start (step 0) or continue (the current
 * step), then call StartGuide. StartGuide dispatches to one per-guide method, which highlights a
 * single control through a GuidePanel window and advances the step counter. After the player acts,
 * CompleteStepGuide ends the guide once the counter has reached that guide's step total. The
 * active guide id, step and total are shared across these calls, and the seen flags persist as
 * JSON in local storage under one key, loaded by Init.
 */
using System;
using System.Collections.Generic;
using BaseClass;
using EnumConfig;
using FairyGUI;
using UnityEngine;

public class GuideManager : Singleton<GuideManager>
{
    #region 自定义数据

    /// <summary>
    /// Seen flags keyed by the GuideId enum name, e.g. "NewPlayer"; a missing key counts as not yet
    /// seen.
    /// </summary>
    private Dictionary<string, bool> _guideHistory = new Dictionary<string, bool>();

    /// <summary>
    /// GuideId.Null means no guide is running; StartGuide only adopts a new id while this is Null.
    /// </summary>
    private GuideId _curGuideId = GuideId.Null;
    /// <summary>
    /// Steps already shown for the running guide, which is also the index of the next step a guide
    /// method will show; CheckIsGuide compares callers' step numbers against it.
    /// </summary>
    private int _curStep;
    /// <summary>
    /// Step count of the running guide, set by its guide method and checked by CompleteStepGuide.
    /// </summary>
    private int _totalStep;

    #endregion

    /// <summary>
    /// Must run before IsGuided is relied on; otherwise the history starts empty, and the next
    /// SetGuideState call writes only the in-memory entries over the stored history.
    /// </summary>
    public void Init()
    {
        _guideHistory = LocalDataTool.GetSecretString("GuideHistory", new Dictionary<string, bool>());
    }

    public void StartGuide(GuideId guideId = GuideId.Null)
    {
        // Only a fresh start resets the counter; while a guide is running, the handler for the
        // passed id runs with the existing step, which is how a second call continues the same
        // guide.
        if (_curGuideId == GuideId.Null)
        {
            _curGuideId = guideId;
            _curStep = 0;
        }

        // Dispatches on the argument, not on _curGuideId; GuideId.Null or an unlisted id shows
        // nothing.
        switch (guideId)
        {
            case GuideId.NewPlayer:
                NewPlayerGuide();
                break;
            case GuideId.Modified:
                ModifiedGuide();
                break;
            case GuideId.Aircraft:
                AircraftGuide();
                break;
            case GuideId.MissionComplete:
                MissionGuide();
                break;
            case GuideId.SpecialMission:
                SpecialGuide();
                break;
            case GuideId.SpecialProp1:
                SpecialProp1();
                break;
            case GuideId.SpecialProp2:
                SpecialProp2();
                break;
            case GuideId.SpecialProp3:
                SpecialProp3();
                break;
            case GuideId.BuyNewCar:
                NewCarGuide();
                break;
        }
    }

    /// <summary>
    /// Opens the overlay over clickCom on the high layer; showCom and movePos are forwarded only
    /// when showCom is given, so a null showCom opens the window with the shorter argument list.
    /// </summary>
    private void OpenGuide(GComponent clickCom, GuideType guideType, GuideEvent guideEvent, Action comAct,
        ShowType showType, GComponent showCom = null, Vector2 movePos = default)
    {
        if (showCom == null)
        {
            UIManager.Instance.OpenWindow(UiEnum.GuidePanel, UiLayer.High, UiPackageEnum.PublicPackage,
                clickCom, guideType, guideEvent
                , comAct, showType
            );
        }
        else
        {
            UIManager.Instance.OpenWindow(UiEnum.GuidePanel, UiLayer.High, UiPackageEnum.PublicPackage,
                clickCom, guideType, guideEvent
                , comAct, showType
                , showCom, movePos
            );
        }
    }


    // 新手引导
    private void NewPlayerGuide()
    {
        // One step: StartGuide moves _curStep from 0 to 1, and the following CompleteStepGuide
        // sees 1 >= 1 and ends the guide.
        _totalStep = 1;

        if (_curStep == 0)
        {
            // The guide is marked seen as soon as its first step is shown, so IsGuided is true
            // from here on and CheckIsGuide will not offer step 0 again even if the guide is left
            // unfinished.
            SetGuideState(GuideId.NewPlayer, true);
            GButton btn = UIManager.Instance.GetOpenedWindow<LogonPanel>(UiEnum.LogonPanel).startBtn;
            OpenGuide(btn, GuideType.Target, GuideEvent.OnClick, null, ShowType.Square);

            _curStep += 1;
        }
    }

    // 枪械升级引导
    private void ModifiedGuide()
    {
        // Two steps: after the first, CompleteStepGuide sees 1 < 2 and keeps the guide running;
        // CheckIsGuide(GuideId.Modified, 1) is then true, a second StartGuide shows step 1, and 2
        // >= 2 then ends it.
        _totalStep = 2;

        if (_curStep == 0)
        {
            SetGuideState(GuideId.Modified, true);
            GButton btn = UIManager.Instance.GetOpenedWindow<LogonPanel>(UiEnum.LogonPanel).MSBtn;
            OpenGuide(btn, GuideType.Target, GuideEvent.OnClick, null, ShowType.Circle);

            _curStep += 1;
        }
        else if (_curStep == 1)
        {
            // The upgrade button is looked up inside the shop's main item, and that item is passed
            // as showCom.
            GComponent com = UIManager.Instance.GetOpeningWindow<ModifiedShopPanel>(UiEnum.ModifiedShopPanel)
                .GetMainItem();

            OpenGuide(com.GetChild("UPBtn").asCom, GuideType.Target, GuideEvent.OnClick, null, ShowType.Square,
                com);

            _curStep += 1;
        }
    }

    // 飞机引导
    private void AircraftGuide()
    {
        _totalStep = 2;

        if (_curStep == 0)
        {
            SetGuideState(GuideId.Aircraft, true);
            GButton btn = UIManager.Instance.GetOpenedWindow<LogonPanel>(UiEnum.LogonPanel).ARBtn;
            OpenGuide(btn, GuideType.Target, GuideEvent.OnClick, null, ShowType.Circle);

            _curStep += 1;
        }
        else if (_curStep == 1)
        {
            // Grants 50 Chip currency each time this step is shown, before pointing at the buy
            // button.
            RoleDataManager.Instance.AddCurrency(CurrencyType.Chip, 50);

            AircraftPanel panel = UIManager.Instance.GetOpeningWindow<AircraftPanel>(UiEnum.AircraftPanel);
            GButton btn = panel.buyBtn;
            // The buy button is the click target while the drone box is passed as showCom.
            OpenGuide(btn.asCom, GuideType.Target, GuideEvent.OnClick, null, ShowType.Square, panel.droneBox);
            _curStep += 1;
        }
    }

    // 派遣任务引导
    private void MissionGuide()
    {
        _totalStep = 2;

        if (_curStep == 0)
        {
            SetGuideState(GuideId.MissionComplete, true);
            GButton btn = UIManager.Instance.GetOpenedWindow<LogonPanel>(UiEnum.LogonPanel).JBtn;
            OpenGuide(btn, GuideType.Target, GuideEvent.OnClick, null, ShowType.Circle);

            _curStep += 1;
        }
        else if (_curStep == 1)
        {
            JopPanel panel = UIManager.Instance.GetOpeningWindow<JopPanel>(UiEnum.JopPanel);
            // GetCompleteMission(0) gives the id of a normal mission that has reached its target
            // but is not yet marked completed, or an empty string when there is none.
            string cMissionId = MissionManager.Instance.GetCompleteMission(0);
            int index = MissionManager.Instance.GetNorMisIndex(cMissionId);

            // When no normal mission on the list has that id, GetNorMisIndex returns -1 and the
            // guide is ended instead of showing a step.
            if (index == -1)
            {
                EndGuide();
            }
            else
            {
                // Scrolls the mission list so the item is visible before the overlay is placed
                // over it.
                panel.gList.scrollPane.ScrollToView(panel.Items[index]);

                OpenGuide(panel.Items[index], GuideType.Target, GuideEvent.OnClick, null, ShowType.Square,
                    panel.Items[index]);
            }

            _curStep += 1;
        }
    }

    // 特殊任务引导
    private void SpecialGuide()
    {
        _totalStep = 2;

        if (_curStep == 0)
        {
            // This guide never calls SetGuideState; CheckIsGuide gates it with
            // MissionManager.IsNewSpecial instead.
            GButton btn = UIManager.Instance.GetOpenedWindow<LogonPanel>(UiEnum.LogonPanel).JBtn;
            OpenGuide(btn, GuideType.Target, GuideEvent.OnClick, null, ShowType.Circle);

            _curStep += 1;
        }
        else if (_curStep == 1)
        {
            JopPanel panel = UIManager.Instance.GetOpeningWindow<JopPanel>(UiEnum.JopPanel);
            panel.gList.scrollPane.ScrollToView(panel.SpecialtaskWindow);
            // Plays the special task window's "shackTrans" transition twice with no delay; it is
            // handed to the overlay as its action, because this step uses GuideType.Any with no
            // click event.
            Action comAct = () => { panel.SpecialtaskWindow.GetTransition("shackTrans").Play(2, 0f, null); };
            OpenGuide(panel.SpecialtaskWindow, GuideType.Any, GuideEvent.Null, comAct, ShowType.Square);

            _curStep += 1;
        }
    }

    // 购买新车引导
    private void NewCarGuide()
    {
        _totalStep = 2;

        if (_curStep == 0)
        {
            SetGuideState(GuideId.BuyNewCar, true);
            GButton btn = UIManager.Instance.GetOpenedWindow<LogonPanel>(UiEnum.LogonPanel).MSBtn;
            OpenGuide(btn, GuideType.Target, GuideEvent.OnClick, null, ShowType.Circle);

            _curStep += 1;
        }
        else if (_curStep == 1)
        {
            GButton btn = UIManager.Instance.GetOpenedWindow<ModifiedShopPanel>(UiEnum.ModifiedShopPanel)
                .nextBtn;
            // movePos is half the button's size, e.g. (100, 40) for a 200 by 80 button.
            OpenGuide(btn, GuideType.Target, GuideEvent.OnClick, null, ShowType.Square, btn,
                new Vector2(btn.width * 0.5f, btn.height * 0.5f));

            _curStep += 1;
        }
    }

    // 车辆侧翻引导
    private void SpecialProp1()
    {
        _totalStep = 2;

        if (_curStep == 0)
        {
            SetGuideState(GuideId.SpecialProp1, true);
            GButton btn = UIManager.Instance.GetOpenedWindow<LogonPanel>(UiEnum.LogonPanel).WSBtn;
            OpenGuide(btn, GuideType.Target, GuideEvent.OnClick, null, ShowType.Circle);

            _curStep += 1;
        }
        else if (_curStep == 1)
        {
            WorkShopPanel panel = UIManager.Instance.GetOpeningWindow<WorkShopPanel>(UiEnum.WorkShopPanel);
            // SpecialProp2 and SpecialProp3 repeat this flow with other prop item ids; the item's
            // "shackTrans" Play method, called with no arguments, is the overlay action.
            GComponent propItem = panel.GetPropItem("303003");
            OpenGuide(propItem, GuideType.Any, GuideEvent.Null, propItem.GetTransition("shackTrans").Play,
                ShowType.Square);

            _curStep += 1;
        }
    }

    // 枪械击飞引导
    private void SpecialProp2()
    {
        _totalStep = 2;

        if (_curStep == 0)
        {
            SetGuideState(GuideId.SpecialProp2, true);
            GButton btn = UIManager.Instance.GetOpenedWindow<LogonPanel>(UiEnum.LogonPanel).WSBtn;
            OpenGuide(btn, GuideType.Target, GuideEvent.OnClick, null, ShowType.Circle);

            _curStep += 1;
        }
        else if (_curStep == 1)
        {
            WorkShopPanel panel = UIManager.Instance.GetOpeningWindow<WorkShopPanel>(UiEnum.WorkShopPanel);
            GComponent propItem = panel.GetPropItem("303004");
            OpenGuide(propItem, GuideType.Any, GuideEvent.Null, propItem.GetTransition("shackTrans").Play,
                ShowType.Square);

            _curStep += 1;
        }
    }

    // 浮雷引导
    private void SpecialProp3()
    {
        _totalStep = 2;

        if (_curStep == 0)
        {
            SetGuideState(GuideId.SpecialProp3, true);
            GButton btn = UIManager.Instance.GetOpenedWindow<LogonPanel>(UiEnum.LogonPanel).WSBtn;
            OpenGuide(btn, GuideType.Target, GuideEvent.OnClick, null, ShowType.Circle);

            _curStep += 1;
        }
        else if (_curStep == 1)
        {
            WorkShopPanel panel = UIManager.Instance.GetOpeningWindow<WorkShopPanel>(UiEnum.WorkShopPanel);
            GComponent propItem = panel.GetPropItem("303005");
            OpenGuide(propItem, GuideType.Any, GuideEvent.Null, propItem.GetTransition("shackTrans").Play,
                ShowType.Square);

            _curStep += 1;
        }
    }


    /// <summary>
    /// Call after the player finishes a step; while steps remain the state is kept, so CheckIsGuide
    /// can match the next step number.
    /// </summary>
    public void CompleteStepGuide()
    {
        if (_curStep >= _totalStep)
        {
            EndGuide();
        }
    }


    /// <summary>
    /// Clears only the running state; the seen flags in _guideHistory are untouched.
    /// </summary>
    public void EndGuide()
    {
        _curGuideId = GuideId.Null;
        _curStep = 0;
        _totalStep = 0;
    }


    /// <summary>
    /// Step 0 asks whether the guide may start: not yet seen, its trigger met and no guide running.
    /// Any other step asks whether this guide is running at exactly that step. Trigger levels are
    /// NewPlayer 1, Modified 2, Aircraft 4, SpecialProp1 10, BuyNewCar 21, SpecialProp2 30 and
    /// SpecialProp3 50.
    /// </summary>
    public bool CheckIsGuide(GuideId guideId, int step = 1)
    {
        if (guideId == GuideId.NewPlayer)
        {
            if ((!IsGuided(guideId) && RoleDataManager.Instance.CurLevel == 1 && _curGuideId == GuideId.Null &&
                 step == 0) || (_curGuideId == guideId && step == _curStep))
            {
                return true;
            }
        }
        else if (guideId == GuideId.Modified)
        {
            if ((!IsGuided(guideId) && RoleDataManager.Instance.CurLevel == 2 && _curGuideId == GuideId.Null &&
                 step == 0) || (_curGuideId == guideId && step == _curStep))
            {
                return true;
            }
        }
        else if (guideId == GuideId.Aircraft)
        {
            if ((!IsGuided(guideId) && RoleDataManager.Instance.CurLevel == 4 && _curGuideId == GuideId.Null &&
                 step == 0) || (_curGuideId == guideId && step == _curStep))
            {
                return true;
            }
        }
        else if (guideId == GuideId.MissionComplete)
        {
            // Triggers on a finished but unmarked normal mission rather than on a level;
            // MissionManager.CompleteNMission marks this guide seen, so completing a mission first
            // suppresses it.
            if ((!IsGuided(guideId) &&
                 MissionManager.Instance.GetCompleteMission(0) != string.Empty && _curGuideId == GuideId.Null &&
                 step == 0) || (_curGuideId == guideId && step == _curStep))
            {
                return true;
            }
        }
        else if (guideId == GuideId.SpecialMission)
        {
            // Never true at level 1; there is no seen flag here, only the IsNewSpecial flag raised
            // when a special mission is created.
            if (RoleDataManager.Instance.CurLevel != 1)
            {
                if ((MissionManager.Instance.IsNewSpecial && _curGuideId == GuideId.Null && step == 0) ||
                    (_curGuideId == guideId && step == _curStep))
                {
                    // Clearing the flag is a side effect of the check itself, in both the start
                    // and the continue case, so a repeated start check returns false until another
                    // special mission is added.
                    MissionManager.Instance.IsNewSpecial = false;
                    return true;
                }
            }
        }
        else if (guideId == GuideId.SpecialProp1)
        {
            if ((!IsGuided(guideId) && RoleDataManager.Instance.CurLevel == 10 && _curGuideId == GuideId.Null &&
                 step == 0) || (_curGuideId == guideId && step == _curStep))
            {
                return true;
            }
        }
        else if (guideId == GuideId.SpecialProp2)
        {
            if ((!IsGuided(guideId) && RoleDataManager.Instance.CurLevel == 30 && _curGuideId == GuideId.Null &&
                 step == 0) || (_curGuideId == guideId && step == _curStep))
            {
                return true;
            }
        }
        else if (guideId == GuideId.SpecialProp3)
        {
            if ((!IsGuided(guideId) && RoleDataManager.Instance.CurLevel == 50 && _curGuideId == GuideId.Null &&
                 step == 0) || (_curGuideId == guideId && step == _curStep))
            {
                return true;
            }
        }
        else if (guideId == GuideId.BuyNewCar)
        {
            if ((!IsGuided(guideId) && RoleDataManager.Instance.CurLevel == 21 && _curGuideId == GuideId.Null &&
                 step == 0) || (_curGuideId == guideId && step == _curStep))
            {
                return true;
            }
        }

        return false;
    }


    // 设置引导状态
    public void SetGuideState(GuideId id, bool state)
    {
        // Inserts or overwrites the flag under the enum name.
        if (!_guideHistory.ContainsKey(id.ToString()))
        {
            _guideHistory.Add(id.ToString(), state);
        }
        else
        {
            _guideHistory[id.ToString()] = state;
        }

        // Rewrites the whole history as JSON on every call.
        LocalDataTool.SetSecretString("GuideHistory", LitJson.JsonMapper.ToJson(_guideHistory));
    }


    // 是否标记为已引导
    public bool IsGuided(GuideId id)
    {
        // Unknown ids, including any asked before Init has loaded the history, read as not seen.
        if (!_guideHistory.TryGetValue(id.ToString(), out bool b))
        {
            return false;
        }

        return b;
    }
}
