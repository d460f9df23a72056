// Stand-in helper for the service SDKs: runs a callback once, on the next frame of the player loop.
using System;

namespace XChange
{
    internal static class NextFrame
    {
        public static void Call(Action action)
        {
            Action once = null;
            once = () =>
            {
                UnityEngine.PlayerLoop.RemoveUpdate(once);
                action?.Invoke();
            };
            UnityEngine.PlayerLoop.AddUpdate(once);
        }
    }
}
