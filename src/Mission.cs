/*
 * Data asset for one mission. MissionManager picks the current mission by missionID. escalations
 * lists the enemy waves in order.
 */
using UnityEngine;

public class Mission : ScriptableObject
{
    public enum MissionID { Downtown, Highway, Harbor, Training, Arena, Custom }
    public enum MissionType { Damage, Speed, Target, Tutorial, Survival, Custom }

    [System.Serializable]
    public class Escalation
    {
        public EnemyWave enemyWave;
    }

    public MissionID missionID;
    public MissionType missionType;
    // Dollars, or seconds for Speed and Survival missions
    public int targetScore;
    public int masteryScore;
    // One per bonus tier
    public int[] bonusScores = new int[0];
    /// <summary>
    /// Program sets this to 0 for Tutorial and Custom missions and to 1000 for the others.
    /// </summary>
    public int tokenRatio;
    public Escalation[] escalations = new Escalation[0];
    public AudioClip missionMusic;
    public Tutorial missionStartTutorial;
    public GameObject masteryUpgradeReward;
}
