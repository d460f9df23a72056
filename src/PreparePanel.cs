/*
 * Pre-game booster picker for three props keyed by row index + 303000. Tapping a row or its button
 * toggles that prop, but only props with a stored count above zero can be chosen. Chosen keys
 * collect in _propChooseList with matching flags in _chooseArr. On close, each chosen prop is
 * spent through UseStartProp and, only if that succeeds, added to GameController.StartPropArr.
 * ChangeItemShow draws each row from its stored count and choose flag.
 */
using BaseClass;
using DG.Tweening;
using FairyGUI;
using UnityEngine;
using System.Collections.Generic;

public class PreparePanel : BaseUi
{
    private List<GComponent> _itemList = new List<GComponent>();
    private GList list;
    private List<string> _propChooseList = new List<string>();
    /// <summary>
    /// One choose flag per row, in the same index order as _itemList and the list children.
    /// </summary>
    private bool[] _chooseArr = new bool[3];

    protected override void OnInit()
    {
        contentPane = UIPackage.CreateObject(UiPackageEnum.PreparePackage.ToString(), UiEnum.PreparePanel.ToString()).asCom;
        list = contentPane.GetChild("ItemWindow").asCom.GetChild("ItemList").asList;
        list.itemRenderer = RenderListItem;
        list.numItems = 3;
        modal = false;
        contentPane.GetChild("FullScreen").asGraph.height = GRoot.inst.height - Singleton<UIManager>.Instance.UiMoveDis;
        IsPlaySound = false;
    }
    public override void OpenPanel()
    {
        base.OpenPanel();
        // Every opening starts with nothing chosen.
        _chooseArr = new bool[] { false, false, false };
        _propChooseList.Clear();
        UpdateList();
    }
    public override void ClosePanel()
    {
        base.ClosePanel();
        // Props are spent only here at close, so toggling while the panel is open costs nothing.
        _propChooseList.ForEach(
            (propId) =>
            {
                if (Singleton<RoleDataManager>.Instance.UseStartProp(propId))
                {
                    GameController.Instance.StartPropArr.Add(propId);
                }
            });
        _propChooseList.Clear();

    }
    public override void AddEvent()
    {
        list.onClickItem.Add(OnClickItem);
        _itemList.ForEach((item) =>
        {
            item.asCom.GetChild("SelectBtn").asButton.onClick.Add(BtnClick);
        });
    }

    public override void DelEvent()
    {
        list.onClickItem.Remove(OnClickItem);
        _itemList.ForEach((item) =>
        {
            item.asCom.GetChild("SelectBtn").asButton.onClick.Remove(BtnClick);
        });
    }

    void UpdateList()
    {
        GObject[] children = list.GetChildren();
        for (var i = 0; i < children.Length; i++)
        {
            GObject item = children[i];
            if (item != null)
            {
                // Row i maps to prop key i + 303000; row 2 gives "303002".
                string key = (i + 303000).ToString();

                item.asCom.GetChild("BoostsText").asTextField.text = Singleton<TableManager>.Instance.LanguageTable.GetString(Singleton<TableManager>.Instance.PropTable.GetTextId(key));
                ChangeItemShow(i);
            }
        }
    }

    void RenderListItem(int index, GObject item)
    {
        string key = (index+303000).ToString();
        GComponent com = item.asCom;
        _itemList.Add(com);
        // The row index stored on the button lets BtnClick find its row.
        item.asCom.GetChild("SelectBtn").asButton.data = index;
        com.GetChild("Icon").asLoader.url = UIPackage.GetItemURL(UiPackageEnum.PreparePackage.ToString(), Singleton<TableManager>.Instance.PropTable.Table[key].SourceId);
        com.GetChild("bg").asLoader.url = UIPackage.GetItemURL(UiPackageEnum.PublicPackage.ToString(), "kaichangdi_" + (index + 1));
    }

    void BtnClick(EventContext eventContext)
    {
        int index = (int) ((GObject) eventContext.sender).data;
        ChangeItemState(index);
        // Stops the click from bubbling to the list item, so onClickItem does not toggle the same
        // row a second time.
        eventContext.StopPropagation();
    }
    void OnClickItem(EventContext eventContext)
    {
        // The clicked item's child index is its row index.
        ChangeItemState(list.GetChildIndex((GObject) eventContext.data));
    }

    void ChangeItemState(int index)
    {
        string key = (index + 303000).ToString();
        // Deselecting always succeeds; selecting requires at least one prop in stock.
        if (_chooseArr[index])
        {
            _propChooseList.Remove(key);
            _chooseArr[index] = false;
            ChangeItemShow(index);
        }
        else
        {
            if (Singleton<RoleDataManager>.Instance.GetStartPropNum(key) > 0)
            {
                _chooseArr[index] = true;
                _propChooseList.Add(key);
                ChangeItemShow(index);
            }
            else
            {
                // With none in stock, the row gets 10 of that prop and is redrawn, but stays
                // unselected.
                Singleton<RoleDataManager>.Instance.AddStartProp(key, 10);
                ChangeItemShow(index);
            }
        }
    }

    void ChangeItemShow(int index)
    {
        string key = (index + 303000).ToString();
        GComponent gComponent = _itemList[index];
        int count = Singleton<RoleDataManager>.Instance.GetStartPropNum(key);
        GButton button = gComponent.GetChild("SelectBtn").asButton;
        // An empty row is forced unselected, shows "x0", switches its button to controller page 4
        // and stops taking touches.
        if (count <= 0)
        {
            _chooseArr[index] = false;
            gComponent.GetChild("propNum").asTextField.visible = true;
            gComponent.GetChild("propNum").asTextField.text = "x" + count;
            button.title = Singleton<TableManager>.Instance.LanguageTable.GetString("10270");
            button.GetController("button").SetSelectedIndex(4);
            button.touchable = false;
            gComponent.touchable = false;
            gComponent.GetChild("Gou").asImage.visible = false;
        }
        else
        {
            button.GetController("button").SetSelectedIndex(0);
            button.touchable = true;
            gComponent.touchable = true;
            // A chosen row hides its count and shows the check image in its place.
            if (_chooseArr[index])
            {
                gComponent.GetChild("propNum").asTextField.visible = false;
                gComponent.GetChild("Gou").asImage.visible = true;
                button.title = Singleton<TableManager>.Instance.LanguageTable.GetString("10271");
            }
            else
            {
                gComponent.GetChild("propNum").asTextField.visible = true;
                gComponent.GetChild("propNum").asTextField.text = "x" + count;
                gComponent.GetChild("Gou").asImage.visible = false;
                button.title = Singleton<TableManager>.Instance.LanguageTable.GetString("10270");
            }
           
        }

    }

}
