/*
 * Reads and writes the saved consumable count, best score and ads flag in PlayerPrefs, each with a
 * default for a first run.
 */
using UnityEngine;

public static class PlayerPrefs_Saves
{
    private const string ConsumablesKey = "Consumables";
    private const string BestScoreKey = "BestScore";
    private const string CanShowAdsKey = "CanShowAds";

    public static int LoadConsumables()
    {
        return PlayerPrefs.GetInt(ConsumablesKey, 0);
    }

    // Adds amount (may be negative) to the saved total
    public static void SaveConsumables(int amount)
    {
        PlayerPrefs.SetInt(ConsumablesKey, LoadConsumables() + amount);
    }

    public static int LoadBestScore()
    {
        return PlayerPrefs.GetInt(BestScoreKey, 0);
    }

    public static bool SaveBestScore(int score)
    {
        // Only a strictly higher score is written and reported as true; a tie or a lower score
        // leaves the record and returns false.
        if (score > LoadBestScore())
        {
            PlayerPrefs.SetInt(BestScoreKey, score);
            return true;
        }
        return false;
    }

    public static bool LoadCanShowAds()
    {
        // With nothing saved, ads are allowed.
        return PlayerPrefs.GetInt(CanShowAdsKey, 1) == 1;
    }

    public static void SaveCanShowAds(bool canShow)
    {
        PlayerPrefs.SetInt(CanShowAdsKey, canShow ? 1 : 0);
    }
}
