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
        if (status)
        {
            PlayerPrefs.SetInt(SoundKey, 1);
        }
        else
        {
            PlayerPrefs.SetInt(SoundKey, 0);
        }
    }

    public static bool LoadShowRatePopUp()
    {
        return PlayerPrefs.GetInt(RatePopUpKey, 1) == 1;
    }

    public static void SaveCanShowRatePopUp(bool status)
    {
        if (status)
        {
            PlayerPrefs.SetInt(RatePopUpKey, 1);
        }
        else
        {
            PlayerPrefs.SetInt(RatePopUpKey, 0);
        }
    }
}
