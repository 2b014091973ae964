using TMPro;
using UnityEngine;

public class GameOverScreen : MonoBehaviour
{
    public TMP_Text resultText;

    // A success is saved: the mission completed, and mastered when the score reached masteryScore
    public void SetGameOver(string result, bool success)
    {
        gameObject.SetActive(true);
        resultText.text = result;
        if (success)
        {
            Mission mission = MissionManager.Instance.GetCurrentMission();
            SaveManager.Instance.completedMissions.Add(mission.missionID);
            if (GameplayManager.Instance.GetScore() >= mission.masteryScore)
            {
                SaveManager.Instance.masteredMissions.Add(mission.missionID);
            }
        }
    }
}
