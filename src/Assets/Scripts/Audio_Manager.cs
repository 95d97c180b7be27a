/*
 * Plays the four menu and shop sound clips as one-shots through a single shared audio source. At
 * Start it sets the global listener volume to full or to silent, from the saved sound setting.
 */
using UnityEngine;

public class Audio_Manager : MonoBehaviour
{
    [Header("Source")]
    public AudioSource audioSource;

    [Header("Clips")]
    public AudioClip menuClick_Clip;
    public AudioClip playerSelect_Clip;
    public AudioClip playerBuy_Clip;
    public AudioClip playerCancel_Clip;

    private void Start()
    {
        // Sound counts as on when nothing is saved, so a first run starts at volume 1.
        SetAudioListernerVolume(PlayerPrefs_Settings.LoadSoundSetUp() ? 1f : 0f);
    }

    public void SetAudioListernerVolume(float volume)
    {
        AudioListener.volume = volume;
    }

    public void MenuClick()
    {
        audioSource.PlayOneShot(menuClick_Clip);
    }

    public void PlayerSelect()
    {
        audioSource.PlayOneShot(playerSelect_Clip);
    }

    public void PlayerBuy()
    {
        audioSource.PlayOneShot(playerBuy_Clip);
    }

    public void PlayerCancel()
    {
        audioSource.PlayOneShot(playerCancel_Clip);
    }
}
