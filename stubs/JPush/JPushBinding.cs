// Stands in for the JPush push-notification SDK: prints the local notifications scheduled and removed.
using System;

namespace JPush
{
    public static class JPushBinding
    {
        public static void Init(string gameObjectName)
        {
            Console.WriteLine("[push] init " + gameObjectName);
        }

        public static void SetDebug(bool debug)
        {
        }

        public static string GetRegistrationId()
        {
            // Fixed in this stub; the JPush SDK returns the registration ID that was assigned to
            // the device.
            return "local";
        }

        public static void AddLocalNotification(int builderId, string content, string title, int notiId, int broadcastTime, string extrasJsonStr)
        {
            Console.WriteLine("[push] scheduled " + notiId + " in " + broadcastTime + " s");
        }

        public static void RemoveLocalNotification(int notiId)
        {
            Console.WriteLine("[push] removed " + notiId);
        }

        public static void ClearLocalNotifications()
        {
            Console.WriteLine("[push] cleared");
        }
    }
}
