/*
 * Shows the rewarded video placement and calls onWatch only when the result is Finished; a
 * placement that isn't ready logs and returns without any callback, and skipped or failed views
 * give nothing.
 */
using System;
using UnityEngine;
using UnityEngine.Advertisements;

public static class AdvController
{
    private const string RewardedPlacementId = "rewardedVideo";

    public static void ShowRewardedAd(Action onWatch)
    {
        if (!Advertisement.IsReady(RewardedPlacementId))
        {
            Debug.Log("Rewarded ad is not ready");
            return;
        }

        var options = new ShowOptions();
        options.resultCallback = result =>
        {
            Debug.Log("Rewarded ad result: " + result);
            if (result == ShowResult.Finished)
                onWatch();
        };
        Advertisement.Show(RewardedPlacementId, options);
    }
}
