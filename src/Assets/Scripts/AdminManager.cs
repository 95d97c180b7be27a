/*
 * On start, reads this device's unique identifier, logs it when showID is set, and on matching an
 * Admins entry saves consumables once, passing 5000 minus the loaded count.
 */
using UnityEngine;

public class AdminManager : MonoBehaviour
{
    public bool showID;
    private string ID;
    private string[] Admins = new string[] { 
        "ADMIN_DEVICE_ID_1" ,
        "ADMIN_DEVICE_ID_2" };

    void Start()
    {
        ID = SystemInfo.deviceUniqueIdentifier;

        if (showID == true)
        {
            Debug.Log("YOUR ID IS " + ID);
        }
        foreach (string admin in Admins)
        {
            if (ID == admin)
            {
                PlayerPrefs_Saves.SaveConsumables(5000 - PlayerPrefs_Saves.LoadConsumables());
                break;
            }
        }
    }
}
