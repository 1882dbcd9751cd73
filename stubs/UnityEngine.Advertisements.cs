// Stand-in for the ad service (UnityEngine.Advertisements): no ads are fetched or played. It is
// ready once initialised, and Show prints one line naming the placement.
using System;

namespace UnityEngine.Advertisements
{
    public static class Advertisement
    {
        public static bool isInitialized { get; internal set; }
        public static void Initialize(string gameId) => isInitialized = true;
        public static bool IsReady(string placementId) => isInitialized;
        public static void Show(string placementId) => Console.WriteLine("[ad] " + placementId);
    }
}
