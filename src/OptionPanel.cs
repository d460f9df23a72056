/*
 * Builds the options window: a sideways-scrolling language carousel, sound and music toggles, and
 * a button row. The Facebook and rate buttons are added only while their stored flags are empty,
 * and the window shrinks 140 units for each one left out. OnInit fills the carousel, adds the
 * buttons and scrolls to the current language, so AddEvent depends on the buttons OnInit created.
 * NextOne and LastOne page the carousel in 340-unit steps through the shared _index. When
 * scrolling ends, ChangeLanguage reads _index back from the scroll position and applies that
 * language.
 */
using BaseClass;
using DG.Tweening;
using FairyGUI;
using UnityEngine;
using System;
using System.Collections.Generic;
using EnumConfig;
using XChange;

/// <summary>
/// the option panels
/// </summary>
public class OptionPanel : BaseUi
{
    /// <summary>
    /// One entry per rendered language item, in render order; its count bounds _index in NextOne
    /// and LastOne.
    /// </summary>
    List<GComponent> Items = new List<GComponent>();
    private GList list;
    private GList BtnList;
    /// <summary>
    /// Index into LanguageTable.Languages and also the carousel page, so the scroll position is
    /// always 340 * _index.
    /// </summary>
    private int _index = 0;
    /// <summary>
    /// Stored flag read in OnInit; an empty value means the Facebook button is still offered.
    /// FaceBookConnect sets it to "1".
    /// </summary>
    private string isShowFbBtn = string.Empty;
    private string isShowRateBtn = string.Empty;
    private GComponent optionWindow;

    private GButton SoundsBtn;
    private GButton MusicBtn;
    private GButton OKBtn;
    private GButton FacebookBtn;
    private GButton rateBtn;

    protected override void OnInit()
    {
        contentPane = UIPackage.CreateObject(UiPackageEnum.OptionPackage.ToString(), UiEnum.OptionPanel.ToString()).asCom;
        Center();
        modal = false;
        // Stretches the full-screen graph to the stage height minus UIManager's UiMoveDis.
        contentPane.GetChild("FullScreen").asGraph.height = GRoot.inst.height - Singleton<UIManager>.Instance.UiMoveDis;
        SetXY(0, 0);
        list = contentPane.GetChild("OptionWindow").asCom.GetChild("LanguageList").asList;
        list.itemRenderer = RenderListItem;
        // Setting numItems runs RenderListItem for each language, which fills Items in the same
        // order as Languages.
        list.numItems = Singleton<TableManager>.Instance.LanguageTable.Languages.Count;
        list.scrollPane.bouncebackEffect = false;

        
        BtnList = contentPane.GetChild("OptionWindow").asCom.GetChild("BtnList").asList;
        // Fetches optionWindow before the height adjustments below use it.
        GetChild();
        isShowFbBtn = LocalDataTool.GetSecretString("IsShowFbBtn");
        // No stored flag yet, so the button is added; otherwise the window loses the 140 units the
        // button would have taken.
        if (isShowFbBtn == string.Empty)
        {
            FacebookBtn = BtnList.AddItemFromPool(UIPackage.GetItemURL(UiPackageEnum.OptionPackage.ToString(),"FacebookBtn")).asButton;
        }
        else
        {
            optionWindow.height -= 140;
        }

        isShowRateBtn = LocalDataTool.GetSecretString("IsShowRateBtn");
        if (isShowRateBtn == string.Empty)
        {
            rateBtn = BtnList.AddItemFromPool(UIPackage.GetItemURL(UiPackageEnum.OptionPackage.ToString(), "RateBtn")).asButton;
        }
        else
        {
            optionWindow.height -= 140;
        }

        OKBtn = BtnList.AddItemFromPool(UIPackage.GetItemURL(UiPackageEnum.OptionPackage.ToString(), "OkBtn")).asButton;
        OKBtn.x += 81.5f;

        // Runs after the list is filled so the scroll position can reach the current language's
        // page.
        InitList();
        GetChild();
        IsPlaySound = false;
    }

    void RenderListItem(int index, GObject item)
    {
        GComponent com = item.asCom;

        // Each entry shows string id 10000 looked up in that entry's own language, not the current
        // one.
        com.GetChild("LanguageText").text =Singleton<TableManager>.Instance.LanguageTable.GetString("10000",  Singleton<TableManager>.Instance.LanguageTable.Languages[index]);

        Items.Add(com);
    }

    public override void OpenPanel()
    {
        base.OpenPanel();
        // A selected toggle means not muted, so both buttons are resynced from SoundService on
        // every open.
        SoundsBtn.selected = !SoundService.sharedInstance.SoundMute;
        MusicBtn.selected = !SoundService.sharedInstance.MusicMute;
    }

    public void GetChild()
    {
        optionWindow = contentPane.GetChild("OptionWindow").asCom;
        SoundsBtn = optionWindow.GetChild("SoundsBtn") as GButton;
        MusicBtn = optionWindow.GetChild("MusicBtn") as GButton;
    }

    public override void AddEvent()
    {
        OKBtn.onClick.Add(CloseWindow);

        // These buttons exist only if OnInit added them, so they are null-checked before wiring.
        if (FacebookBtn != null)
        {
            FacebookBtn.onClick.Add(FaceBookConnect);       
        }
        if (rateBtn!=null)
        {
            rateBtn.onClick.Add(RateBtn);
        }
        optionWindow.asCom.GetChild("LastOneBtn").asButton.onClick.Add(LastOne);
        optionWindow.GetChild("NextOneBtn").asButton.onClick.Add(NextOne);
        // Type 1 toggles sound mute and type 0 toggles music mute in ChangeState.
        SoundsBtn.onClick.Add(() => { ChangeState(SoundsBtn, 1); });
        MusicBtn.onClick.Add(() => { ChangeState(MusicBtn, 0); });
        list.scrollPane.onScrollEnd.Add(ChangeLanguage);
    }

    public override void DelEvent()
    {
        OKBtn.onClick.Remove(CloseWindow);
        optionWindow.GetChild("LastOneBtn").asButton.onClick.Remove(LastOne);
        optionWindow.GetChild("NextOneBtn").asButton.onClick.Remove(NextOne);
        SoundsBtn.RemoveEventListeners();
        MusicBtn.RemoveEventListeners();
        list.scrollPane.onScrollEnd.Remove(ChangeLanguage);
    }

    void CloseWindow()
    {
        SoundService.sharedInstance.PlayCilp(SoundType.Button_click, 0.5f);
        Singleton<UIManager>.Instance.CloseWindow(UiEnum.OptionPanel);
    }

    public void FaceBookConnect()
    {
        // The callback removes the button, shrinks the window and stores the flag so later OnInit
        // calls skip the button. It also grants 20 diamonds and refreshes the top panel's diamond
        // display if that panel is open.
        XChangeAnalysis.FbLogin(() =>
        {
            TrackEvent.Event("FBLogin");
            BtnList.RemoveChildToPool(FacebookBtn);
            optionWindow.height -= 140;
            LocalDataTool.SetSecretString("IsShowFbBtn", "1");
            Singleton<RoleDataManager>.Instance.AddCurrency(CurrencyType.Diamond, 20);
            TopPanel panel = Singleton<UIManager>.Instance.GetOpenedWindow<TopPanel>(UiEnum.TopPanel);
            if (panel != null)
            {
                panel.UpdateCurrency(CurrencyType.Diamond, 0);
            }

        });
    }

    public void RateBtn()
    {
        Singleton<UIManager>.Instance.OpenWindow(UiEnum.RatePanel, UiLayer.Highest, UiPackageEnum.OptionPackage);
    }

    /// <summary>
    /// Takes the rate button out of the row and reclaims its 140 units of window height.
    /// </summary>
    public void RateSuccess()
    {
        BtnList.RemoveChildToPool(rateBtn);
        optionWindow.height -= 140;
    }
    public void NextOne()
    {
        _index++;
        // Clamped to the last item; with 3 languages and _index at 2, NextOne gives 3, which
        // clamps back to 2, and the list scrolls to 680.
        _index = Mathf.Clamp(_index, 0, Items.Count - 1);
        list.scrollPane.scrollStep = 340;
        list.scrollPane.SetPosX(340 * _index, true);
        SoundService.sharedInstance.PlayCilp(SoundType.Car_switch, 0.5f);
    }

    public void LastOne()
    {
        _index--;
        _index = Mathf.Clamp(_index, 0, Items.Count - 1);
        list.scrollPane.scrollStep = 340;
        list.scrollPane.SetPosX(340 * _index, true);
        SoundService.sharedInstance.PlayCilp(SoundType.Car_switch, 0.5f);
    }

    void ChangeLanguage()
    {
        // Rounds the scroll position to the nearest page; for example, posX 690 / 340 = 2.03
        // rounds to page 2.
        _index = Mathf.RoundToInt(list.scrollPane.posX / 340);
        // Acts only on an actual change. The two CallAction names prompt UI listeners to redraw
        // their text, and the language is then saved under "CurLanguage".
        if (Singleton<TableManager>.Instance.LanguageTable.CurLanguage != Singleton<TableManager>.Instance.LanguageTable.Languages[_index])
        {
            Singleton<TableManager>.Instance.LanguageTable.SetLanguage(Singleton<TableManager>.Instance.LanguageTable.Languages[_index]);
            Singleton<UIManager>.Instance.CallAction("SetText");
            Singleton<UIManager>.Instance.CallAction("AutoSetText");
            LocalDataTool.SetString("CurLanguage", Singleton<TableManager>.Instance.LanguageTable.CurLanguage.ToString());
        }
    }
    void InitList()
    {
        _index = Singleton<TableManager>.Instance.LanguageTable.Languages.IndexOf(Singleton<TableManager>.Instance.LanguageTable.CurLanguage);
        // Jumps without animation so the panel opens already on the current language.
        list.scrollPane.SetPosX(340*_index, false);
    }

    /// <summary>
    /// The click sound plays before the toggle. Type 0 flips music mute, type 1 flips sound mute,
    /// and any other type changes nothing.
    /// </summary>
    public void ChangeState(GButton gButton, int type)
    {
        SoundService.sharedInstance.PlayCilp(SoundType.Button_click, 0.5f);
        switch (type)
        {
            case 0:
                SoundService.sharedInstance.MusicMute = !SoundService.sharedInstance.MusicMute;
                break;
            case 1:
                SoundService.sharedInstance.SoundMute = !SoundService.sharedInstance.SoundMute;
                break;
            default:
                break;
        }
    }
}
