// Stands in for the JPush push-notification SDK: keeps scheduled local notifications in a list and prints them.
using System;
using System.Collections.Generic;

namespace JPush
{
    public class LocalNotification
    {
        public int Id;
        public string Title;
        public string Content;
        public int Seconds;
    }

    public static class JPushBinding
    {
        /// <summary>
        /// Local notifications scheduled and not removed (stand-in's own, for tests).
        /// </summary>
        public static readonly List<LocalNotification> Scheduled = new List<LocalNotification>();

        public static void Init(string gameObjectName)
        {
            Console.WriteLine("[push] init " + gameObjectName);
        }

        public static void SetDebug(bool debug)
        {
        }

        public static string GetRegistrationId()
        {
            return "local";
        }

        public static void AddLocalNotification(int builderId, string content, string title, int notiId, int broadcastTime, string extrasJsonStr)
        {
            Scheduled.RemoveAll(n => n.Id == notiId);
            Scheduled.Add(new LocalNotification { Id = notiId, Title = title, Content = content, Seconds = broadcastTime });
            Console.WriteLine("[push] scheduled " + notiId + " in " + broadcastTime + " s");
        }

        public static void RemoveLocalNotification(int notiId)
        {
            Scheduled.RemoveAll(n => n.Id == notiId);
            Console.WriteLine("[push] removed " + notiId);
        }

        public static void ClearLocalNotifications()
        {
            Scheduled.Clear();
            Console.WriteLine("[push] cleared");
        }
    }
}
