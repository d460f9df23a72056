/*
 * Lists the items a player just gained, sliding them in one after another, then flies each
 * currency item to its counter on the TopPanel, where the shown amount is set and an effect plays.
 * OpenPanel takes an id-to-amount dictionary from values[0] and passes each entry, with its
 * running position, to UpdateList. UpdateList's delays end in AddTween, which reads the stored
 * dictionary when its flight ends.
 */
using System;
using System.Collections.Generic;
using FairyGUI;
using BaseClass;
using UnityEngine;

public class AcquirePanel: BaseUi
{
    private GList _showItemList;
   
    /// <summary>
    /// Replaced on every OpenPanel and read only when a flight finishes, so it holds the dictionary
    /// from the latest open.
    /// </summary>
    private Dictionary<int, long> currencies = new Dictionary<int, long>();
    private List<int> typelist = new List<int>();

    /// <summary>
    /// Global.CurrencyItemCreat uses this as the starting point for currency items.
    /// </summary>
    public GComponent Pos;
    private int index;

    protected override void OnInit()
    {
        contentPane = UIPackage.CreateObject(UiPackageEnum.PublicPackage.ToString(), UiEnum.AcquirePanel.ToString()).asCom;
        Center();
        modal = false;
        
        contentPane.GetChild("FullScreen").asGraph.height = GRoot.inst.height-UIManager.Instance.UiMoveDis;
        
        SetXY(0, 0);

        _showItemList = contentPane.GetChild("ShowItemList").asList;

        IsPlaySound = false;
    }

    public override void OpenPanel(params object[] values)
    {
        // Counts entries for this open only, giving each item its place in the stagger.
        index = 0;

        base.OpenPanel(values);
        currencies = (Dictionary<int, long>)values[0];
        _showItemList.RemoveChildren();

        foreach (KeyValuePair<int, long> keyvalue in currencies)
        {
            UpdateList(keyvalue.Key, index, currencies.Count);
            index++;
        }
    }

    public override void OpenPanel()
    {
        base.OpenPanel();
    }

    public void UpdateList(int id,int index,int count) 
    {
        // Components are shared through AssetController, so an id absent from ShowComponentDic
        // throws KeyNotFoundException.
        GComponent gc = AssetController.Instance.ShowComponentDic[id];

        gc.visible = true;

        _showItemList.AddChild(gc);

        // Pushed 578 to the right, then TweenMoveX brings x back to 0 over index*0.3+0.3 s. The
        // first item takes 0.3 s and the third 0.9 s, so they land in turn.
        gc.position += new Vector3(578, 0, 0);

        //第一个等待动画 
        gc.TweenMoveX(0, index * 0.3f + 0.3f).OnComplete(()=>
        {            
        });

        //第二个移动到下一个UI上加特效
        if (Enum.IsDefined(typeof(EnumConfig.CurrencyType), id))
        {
            // Waits count*0.3+0.3 s, which is past the slowest slide-in: with 3 items that is 1.2
            // s against 0.9 s. It then moves the item from the list to GRoot at the same screen
            // point so it can fly outside the list.
            TimerController.Instance.AddDelayTimer(gc, count * 0.3f+0.3f, () => 
            {
                Vector2 rootPos= gc.LocalToRoot(Vector2.zero,GRoot.inst);

                _showItemList.RemoveChild(gc);

                GRoot.inst.AddChild(gc);

                gc.position = rootPos;

                gc.sortingOrder = 100;

                // Flights start 0.25 s apart by index.
                TimerController.Instance.AddDelayTimer(gc, 0.25f * index, () =>
                {
                    AddTween(gc, (EnumConfig.CurrencyType)id,index);
                }, false, true);
            }, false, true);
        }
    }

    public void AddTween(GComponent gc,EnumConfig.CurrencyType currencyType,int index)
    {
        TopPanel topPanel = UIManager.Instance.GetOpenedWindow<TopPanel>(UiEnum.TopPanel);

        // Shrinks to half size during the same 0.8 s as the move.
        gc.TweenScale(new Vector2(0.5f, 0.5f), 0.8f);

        gc.TweenMove(topPanel.currencyDic[currencyType].position + new Vector3(0, UIManager.Instance.UiMoveDis, 0), 0.8f).OnComplete(() =>
        {
            // Only this item's currency counts up; the others wait for their own items.
            topPanel.ShowUpdateCurrency(currencyType, currencies.GetValueOrDefault((int)currencyType));

            gc.visible = false;

            // Back at origin and full scale, so the next open that pulls this component from
            // ShowComponentDic starts it from its normal state.
            gc.position = new Vector3(0, 0, 0);

            gc.SetScale(1,1);

            Global.AddCurrencyEffect(currencyType,topPanel);       

        }).SetEase(EaseType.ExpoIn);
    }

    /// <summary>
    /// Sets every listed currency on the TopPanel at once, with no flight; keys are cast straight
    /// to CurrencyType.
    /// </summary>
    public void UpdateCurrency(Dictionary<int, long> currencies) 
    {
        TopPanel topPanel = BaseClass.Singleton<UIManager>.Instance.GetOpenedWindow<TopPanel>(UiEnum.TopPanel);

        foreach (KeyValuePair<int, long> keyValue in currencies) 
        {
            topPanel.ShowUpdateCurrency((EnumConfig.CurrencyType)keyValue.Key, keyValue.Value);
        }
    }
}
