/*
 * Achievement triggers for purchases, upgrades, races, league and bet wins and the campaign; each
 * public method passes a fixed key and its numbers to trigger, which only writes them to the debug
 * log.
 */
using UnityEngine;

public static class AchivementsController
{
    public static void TriggerCarPurchase()
    {
        trigger("car_purchase");
    }

    public static void TriggerCarUpgrade(int level)
    {
        trigger("car_upgrade", level);
    }

    public static void TriggerColorPurchase(int carId)
    {
        trigger("color_purchase", carId);
    }

    public static void TriggerTrackPurchase()
    {
        trigger("track_purchase");
    }

    public static void TriggerRaceCompletion(int score, int mode)
    {
        trigger("race_completion", score, mode);
    }

    public static void TriggerLeagueWin(int trackLevel)
    {
        trigger("league_win", trackLevel);
    }

    public static void TriggerBetWin()
    {
        trigger("bet_win");
    }

    public static void TriggerCampain()
    {
        trigger("campain");
    }

    private static void trigger(string achievement, params int[] values)
    {
        // Values are joined with commas, so TriggerRaceCompletion(120, 2) logs "Achievement:
        // race_completion 120, 2"; with no values the line ends in a space.
        Debug.Log("Achievement: " + achievement + " " + string.Join(", ", values));
    }
}
