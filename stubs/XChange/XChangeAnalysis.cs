// Stands in for the XChange analysis and sign-in SDK: prints what it was asked; sign-in always succeeds.
using System;

namespace XChange
{
    public static class XChangeAnalysis
    {
        public static void Init()
        {
            Console.WriteLine("[analysis] init");
        }

        // Reports signed in and calls back on the next frame.
        public static void FbLogin(Action onSuccess)
        {
            Console.WriteLine("[signin] facebook signed in");
            NextFrame.Call(onSuccess);
        }

        public static void AddPayTimes()
        {
            Console.WriteLine("[analysis] pay counted");
        }
    }
}
