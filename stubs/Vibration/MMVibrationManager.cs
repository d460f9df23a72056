// Stands in for MoreMountains NiceVibrations: prints the haptic asked for.
using System;

namespace MoreMountains.NiceVibrations
{
    public enum HapticTypes
    {
        Failure,
        HeavyImpact,
    }

    public static class MMVibrationManager
    {
        public static void Haptic(HapticTypes type)
        {
            Console.WriteLine("[vibrate] " + type);
        }
    }
}
