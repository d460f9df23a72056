using System;
using System.Collections.Generic;
using System.Reflection;
using BaseClass;
using FairyGUI;
using UnityEngine;

/// <summary>
/// Opens and closes the panels. Each UiEnum names its panel class and its FairyGUI component; a
/// panel is created on its first opening and kept for later ones.
/// </summary>
public class UIManager : Singleton<UIManager>
{
    /// <summary>
    /// Set by PlayingPanel.OnInit, so game code can update the score, gold and hp bars.
    /// </summary>
    public PlayingPanel PlayingPanel { get; set; }

    private Dictionary<UiEnum, BaseUi> _windows = new Dictionary<UiEnum, BaseUi>();
    private Dictionary<UiEnum, BaseUi> _openWindows = new Dictionary<UiEnum, BaseUi>();

    /// <summary>
    /// A screen taller than 2:1 (750 x 1624) is a full screen with a notch; ModifiedShopPanel
    /// uses its tall layout there.
    /// </summary>
    public bool IsFullScreen
    {
        get { return (float)Screen.height / Screen.width > 2; }
    }

    /// <summary>
    /// Every window sits this far below the top of the root, clear of the notch: 44 of 812
    /// points, which is 88 of 1624 pixels. Panels give their FullScreen graph the height left.
    /// </summary>
    public float UiMoveDis
    {
        get { return IsFullScreen ? 88 : 0; }
    }

    public void PreloadUi()
    {
        foreach (UiPackageEnum package in Enum.GetValues(typeof(UiPackageEnum)))
        {
            AddPackage(package);
        }
    }

    /// <summary>
    /// Null means the package is already loaded. Adding a package twice keeps the first one.
    /// </summary>
    private void AddPackage(UiPackageEnum package)
    {
        if (package != UiPackageEnum.Null)
        {
            UIPackage.AddPackage("FairyGui/" + package);
        }
    }

    /// <summary>
    /// The values reach OpenPanel(values) unchanged. Opening an open window opens it again,
    /// which refreshes it with the new values.
    /// </summary>
    public void OpenWindow(UiEnum ui, UiLayer layer, UiPackageEnum package, params object[] values)
    {
        AddPackage(package);
        BaseUi window;
        if (!_windows.TryGetValue(ui, out window))
        {
            window = (BaseUi)Activator.CreateInstance(Type.GetType(ui.ToString()));
            window.name = ui.ToString();
            _windows.Add(ui, window);
        }
        window.sortingOrder = (int)layer;
        // Marked open first, so the panel is found from inside its own OpenPanel.
        _openWindows[ui] = window;
        window.OpenPanel(values);
        // OnInit has placed the window at 0,0; it belongs below the notch.
        window.y = UiMoveDis;
    }

    /// <summary>
    /// ClosePanel runs at once; the hide animation follows. Nothing happens when the window is
    /// not open.
    /// </summary>
    public void CloseWindow(UiEnum ui)
    {
        BaseUi window;
        if (_openWindows.TryGetValue(ui, out window))
        {
            _openWindows.Remove(ui);
            window.ClosePanel();
        }
    }

    /// <summary>
    /// Null when the window is not open.
    /// </summary>
    public T GetOpenedWindow<T>(UiEnum ui) where T : BaseUi
    {
        BaseUi window;
        _openWindows.TryGetValue(ui, out window);
        return window as T;
    }

    public T GetOpeningWindow<T>(UiEnum ui) where T : BaseUi
    {
        return GetOpenedWindow<T>(ui);
    }

    public bool TryGetOpeningWindow<T>(UiEnum ui, out T window) where T : BaseUi
    {
        window = GetOpenedWindow<T>(ui);
        return window != null;
    }

    public bool IsWindowOpen(UiEnum ui)
    {
        return _openWindows.ContainsKey(ui);
    }

    /// <summary>
    /// Calls the public method of that name, with no arguments, on every open window that has
    /// one (e.g. "SetText" after a language change).
    /// </summary>
    public void CallAction(string methodName)
    {
        foreach (BaseUi window in new List<BaseUi>(_openWindows.Values))
        {
            MethodInfo method = window.GetType().GetMethod(methodName, BindingFlags.Public | BindingFlags.Instance,
                null, Type.EmptyTypes, null);
            if (method != null)
            {
                method.Invoke(window, null);
            }
        }
    }

    /// <summary>
    /// Writes each amount into its AcquirePanel item before the panel shows them. Keys are
    /// currency ids (50001-50004).
    /// </summary>
    public void PreSetText(Dictionary<int, long> rewards)
    {
        foreach (KeyValuePair<int, long> reward in rewards)
        {
            AssetController.Instance.ShowComponentDic[reward.Key].GetChild("NumValue").text =
                Global.SetNum(reward.Value.ToString());
        }
    }

    /// <summary>
    /// Adds one reward row to the list: the currency's icon and the amount, or "min-max" when
    /// isRange is set, at the given scale.
    /// </summary>
    public void AddReward(GList list, long amount, EnumConfig.CurrencyType type, float scale = 1f,
        bool isRange = false, long minAmount = 0)
    {
        GComponent item = list.AddItemFromPool().asCom;
        // The icon is the one AssetController gave the currency's show item.
        item.GetChild("Icon").asLoader.url =
            AssetController.Instance.ShowComponentDic[(int)type].GetChild("Icon").asLoader.url;
        string text = Global.SetNum(amount.ToString());
        item.GetChild("ValueText").text = isRange ? Global.SetNum(minAmount.ToString()) + "-" + text : text;
        item.SetScale(scale, scale);
    }
}
