// Stand-in for Unity Ads (UnityEngine.Advertisements): an ad plays nothing and reports itself watched to the end.
using System;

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
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        public static void Initialize(string gameId, bool testMode)
        {
            Debug.Log("Advertisement.Initialize: " + gameId + (testMode ? " (test mode)" : ""));
        }

        /// <summary>
        /// Any placement counts as ready here; Unity Ads gives true only once that placement's ad
        /// has loaded.
        /// </summary>
        public static bool IsReady(string placementId)
        {
            return true;
        }

        public static void Show(string placementId, ShowOptions showOptions)
        {
            Debug.Log("Advertisement.Show: " + placementId + " watched to the end");
            if (showOptions != null && showOptions.resultCallback != null)
                showOptions.resultCallback(ShowResult.Finished);
        }
    }
}
