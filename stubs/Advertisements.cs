// Stand-in for a Unity-Ads-shaped rewarded-video service (UnityEngine.Advertisements), written for the game's callers
// of its own Ads class: ready once initialized, and every video shown is reported watched to the end (Finished).
using System;
using StandIn;

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        public static bool isInitialized { get; private set; }

        public static void Initialize(string gameId)
        {
            isInitialized = true;
            Engine.Record("ads: initialize " + gameId);
        }

        public static bool IsReady(string placementId = null)
        {
            return isInitialized;
        }

        public static void Show(string placementId = null, ShowOptions showOptions = null)
        {
            Engine.Record("ads: show " + (placementId ?? "(default)") + " -> " + ShowResult.Finished);
            showOptions?.resultCallback?.Invoke(ShowResult.Finished);
        }
    }
}
