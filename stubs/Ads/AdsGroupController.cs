// Stands in for the Xchange ad SDK's controller: shows no ads, reports each rewarded ad watched.
using System;
using UnityEngine;

namespace XchangeAd
{
    public class AdsGroupController
    {
        public static AdsGroupController Instance { get; } = new AdsGroupController();

        public void Init(GameObject callbackObject)
        {
            Console.WriteLine("[ads] init " + (callbackObject != null ? callbackObject.name : ""));
        }

        public void LocalDataInit()
        {
        }

        // Reports the ad watched and calls back with true on the next frame.
        public void ShowRewardedAd(Action<bool> onDone)
        {
            Console.WriteLine("[ads] rewarded ad watched");
            XChange.NextFrame.Call(() => onDone?.Invoke(true));
        }
    }
}
