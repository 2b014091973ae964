/*
 * Keeps progress in memory as lists, reached through Instance. The Is methods are simple Contains
 * checks. Add calls do not check for duplicates, so an ID can appear twice and still reads as
 * completed. downtime counts down by one per DecreaseDowntime call and stops at zero.
 */
using System.Collections.Generic;
using UnityEngine;

public class SaveManager : MonoBehaviour
{
    // Singleton
    public static SaveManager Instance;

    public List<Mission.MissionID> completedMissions = new List<Mission.MissionID>();
    public List<Mission.MissionID> masteredMissions = new List<Mission.MissionID>();
    public List<TutorialManager.TutorialType> completedTutorials = new List<TutorialManager.TutorialType>();
    public int downtime;

    private void Awake()
    {
        Instance = this;
    }

    public bool IsMissionCompleted(Mission.MissionID id)
    {
        return completedMissions.Contains(id);
    }

    public bool IsMissionMastered(Mission.MissionID id)
    {
        return masteredMissions.Contains(id);
    }

    public bool IsTutorialCompleted(TutorialManager.TutorialType tType)
    {
        return completedTutorials.Contains(tType);
    }

    public void DecreaseDowntime()
    {
        if (downtime > 0)
        {
            downtime--;
        }
    }
}
