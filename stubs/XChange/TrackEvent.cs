// Stands in for the XChange analytics SDK: prints each event instead of sending it.
using System;

namespace XChange
{
    public static class TrackEvent
    {
        public static void Init()
        {
            Console.WriteLine("[analytics] init");
        }

        public static void Event(string name)
        {
            Console.WriteLine("[analytics] Event " + name);
        }

        public static void Event(string name, string value)
        {
            Console.WriteLine("[analytics] Event " + name + " " + value);
        }

        public static void StartLevel(string level)
        {
            Console.WriteLine("[analytics] StartLevel " + level);
        }

        public static void FailLevel(string level)
        {
            Console.WriteLine("[analytics] FailLevel " + level);
        }

        public static void FinishLevel(string level)
        {
            Console.WriteLine("[analytics] FinishLevel " + level);
        }

        public static void TopUpTimes(int times)
        {
            Console.WriteLine("[analytics] TopUpTimes " + times);
        }
    }
}
