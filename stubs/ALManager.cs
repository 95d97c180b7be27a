// Stand-in for the leaderboards/achievements service: keeps the reported best score locally.
using UnityEngine;

public class ALManager : MonoBehaviour
{
    private int reportedScore;

    public void Synchronize()
    {
        reportedScore = PlayerPrefs_Saves.LoadBestScore();
        Debug.Log("Leaderboard: reported best score " + reportedScore);
    }

    public void ShowLeaderboards()
    {
        Debug.Log("Leaderboard: best score " + reportedScore);
    }

    public void ShowAchievements()
    {
        Debug.Log("Achievements: shown (none)");
    }
}
