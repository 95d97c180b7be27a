/*
 * Describes each playable piece for the shop. On Awake it numbers the players by array position
 * and marks each one locked or unlocked from saved prefs. Static helpers save unlocks and the
 * selected player's column name.
 */
using UnityEngine;

[System.Serializable]
public class PlayersSetUp
{
    public string columnName;
    public Mesh playerMesh;
    public Sprite shopSprite;
    public int price;
    public string status;
    public int index;
}

[System.Serializable]
public class PlayersValues
{
    public string columnName;
    public Mesh playerMesh;
}

public class PlayerPrefs_Players : MonoBehaviour
{
    private const string UnlockedPrefix = "Unlocked_";
    private const string SelectedPlayerKey = "SelectedPlayer";

    [Header("Players")]
    public PlayersSetUp[] Players_SetUp;

    private void Awake()
    {
        for (int i = 0; i < Players_SetUp.Length; i++)
        {
            Players_SetUp[i].index = i;

            // The first entry is always unlocked. Every other entry needs its Unlocked_ plus
            // columnName key set to 1, which UnLockPlayer writes.
            if (i == 0 || PlayerPrefs.GetInt(UnlockedPrefix + Players_SetUp[i].columnName, 0) == 1)
            {
                Players_SetUp[i].status = "unlocked";
            }
            else
            {
                Players_SetUp[i].status = "locked";
            }
        }
    }

    public static void UnLockPlayer(string columnName)
    {
        PlayerPrefs.SetInt(UnlockedPrefix + columnName, 1);
    }

    public static void SaveSelectedPlayer_Name(string columnName)
    {
        PlayerPrefs.SetString(SelectedPlayerKey, columnName);
    }

    public static string LoadSelectedPlayer_Name()
    {
        // Gives an empty string when no player has ever been saved as selected.
        return PlayerPrefs.GetString(SelectedPlayerKey, string.Empty);
    }
}
