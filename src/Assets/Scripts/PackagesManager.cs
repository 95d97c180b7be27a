/*
 * Holds the chosen app store and one rate-page address per store, all set in the inspector.
 */
using UnityEngine;

public enum App_Stores
{
    Google,
    Amazon,
    IOS
}

public class PackagesManager : MonoBehaviour
{
    [Header("Store")]
    public App_Stores whichStore;

    [Header("Rate Urls")]
    public string GoogleUrlRate;
    public string AmazonUrlRate;
    public string IOSUrlRate;
}
