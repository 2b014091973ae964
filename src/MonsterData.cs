/*
 * Per-monster data, including upgrade slots, gameplay counters and levelling. A monster counts as
 * upgraded while the upgrade field holds an object.
 */
using UnityEngine;

public class MonsterData : MonoBehaviour
{
    public enum GameplayStat { TotalMissionsPlayed }
    // One hazard icon each
    public enum HazardType { Fire, Electricity, Radiation }

    public GameObject specialUpgrade;
    public GameObject powerUpgrade;
    /// <summary>
    /// Sized by the number of GameplayStat names, so each stat's integer value indexes its own
    /// slot.
    /// </summary>
    public int[] gameplayStats = new int[System.Enum.GetNames(typeof(GameplayStat)).Length];
    public int currentLevel = 1;
    public float experience;
    public float experiencePerLevel = 30f;

    public bool HasSpecialUpgrade()
    {
        return specialUpgrade != null;
    }

    public bool HasPowerUpgrade()
    {
        return powerUpgrade != null;
    }

    public void IncrementGameplayStat(GameplayStat stat, int amount)
    {
        gameplayStats[(int)stat] += amount;
    }

    // Returns the fill of the level under way
    public float AddExperiencePoints(float amount)
    {
        experience += amount;
        // Carries over any surplus across several levels: with 25 experience, adding 40 at 30 per
        // level gives 65, then 35, then 5, so the level rises by two and the method returns 5/30,
        // about 0.17.
        while (experience >= experiencePerLevel)
        {
            experience -= experiencePerLevel;
            currentLevel++;
        }
        return experience / experiencePerLevel;
    }
}
