/*
 * Saves two on/off settings, sound and the rate pop-up, as 1 or 0 in PlayerPrefs; both read as on
 * until something is saved.
 */
using UnityEngine;

public static class PlayerPrefs_Settings
{
    private const string SoundKey = "Sound";
    private const string RatePopUpKey = "ShowRatePopUp";

    public static bool LoadSoundSetUp()
    {
        return PlayerPrefs.GetInt(SoundKey, 1) == 1;
    }

    public static void SaveSoundSetUp(bool status)
    {
        PlayerPrefs.SetInt(SoundKey, status ? 1 : 0);
    }

    public static bool LoadShowRatePopUp()
    {
        return PlayerPrefs.GetInt(RatePopUpKey, 1) == 1;
    }

    public static void SaveCanShowRatePopUp(bool status)
    {
        PlayerPrefs.SetInt(RatePopUpKey, status ? 1 : 0);
    }
}
