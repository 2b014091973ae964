/*
 * Holds the mission list and the state of the mission being played, reached through Instance once
 * it has awoken. GetCurrentMission searches missions by ID and returns the first match, or null
 * when no mission has that ID. bonusMission is a plain flag, read by IsBonusMission and reset by
 * ClearBonusMission.
 */
using UnityEngine;

public class MissionManager : MonoBehaviour
{
    // Singleton
    public static MissionManager Instance;

    // Plays a completed mission as it was first played
    public static bool playWithOriginalMissionType;

    public Mission[] missions;
    public Mission.MissionID currentMissionID;
    public string customMissionPath;
    public EnemyWave[] cleanupWaves;
    public int fundingEarnedThisMission;
    public int bonusMissionTier;
    public bool bonusMission;

    private void Awake()
    {
        Instance = this;
    }

    public Mission GetCurrentMission()
    {
        return System.Array.Find(missions, m => m.missionID == currentMissionID);
    }

    public bool IsBonusMission()
    {
        return bonusMission;
    }

    public void ClearBonusMission()
    {
        bonusMission = false;
    }
}
