// Stand-in for the in-app billing plugin: a purchase is paid only when answerPaid is set.
using UnityEngine;

public class InAppManager : MonoBehaviour
{
    public Ui_Manager ui_Manager;

    // Stays false; only a test's own call sets it.
    public bool answerPaid;

    public void PurchaseNoAds()
    {
        if (!answerPaid)
        {
            Debug.Log("InApp: no-ads purchase not paid");
            return;
        }
        PlayerPrefs_Saves.SaveCanShowAds(false);
        ui_Manager.SetNoAdsButton_Purchase();
        Debug.Log("InApp: no-ads purchase paid");
    }
}
