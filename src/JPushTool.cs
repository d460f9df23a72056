/*
 * Wraps the JPush binding for local notifications. Init must run first, since each other call
 * returns without doing anything while the static flag is unset.
 */
using JPush;
using UnityEngine;

public class JPushTool
{
    private static bool _init = false;

    public static void Init()
    {
        if (_init) return;
        // The flag is set before the binding calls, so a repeat call returns at once.
        _init = true;
        JPush.JPushBinding.Init(AdGameObject.Instance.name);
        JPush.JPushBinding.SetDebug(true);
        var registrationID = JPushBinding.GetRegistrationId();

    }


    public static void AddLocalNotification(string contentId, string titleId, NotiId notiId, int broadcastTime, int builderId = 0, string extrasJsonStr = null)
    {
        if (!_init) return;
        var content = BaseClass.Singleton<TableManager>.Instance.LanguageTable.GetString(contentId);
        var title = BaseClass.Singleton<TableManager>.Instance.LanguageTable.GetString(titleId);
        JPushBinding.AddLocalNotification(builderId, content, title, (int) notiId, broadcastTime, extrasJsonStr);
    }

    public static void RemoveLocalNotification(NotiId notiId)
    {
        if (!_init) return;
        JPushBinding.RemoveLocalNotification((int) notiId);
    }

    public static void ClearLocalNotifications()
    {
        if (!_init) return;
        JPushBinding.ClearLocalNotifications();
    }


    // 添加通知
    public static void SetNotifications()
    {
		// The cast applies before the division, so a GasolineFullTime of 1999 gives a broadcast
		// time of 1.
		AddLocalNotification("10298", "10299", NotiId.Gasoline, (int)BaseClass.Singleton<RoleDataManager>.Instance.GasolineFullTime /1000);
    }
}
