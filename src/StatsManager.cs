/*
 * Keeps one integer counter per Stat, indexed by the enum's value, reached through Instance.
 */
using UnityEngine;

public class StatsManager : MonoBehaviour
{
    // Singleton
    public static StatsManager Instance;

    public enum Stat { MonstersExpired }

    public int[] stats = new int[System.Enum.GetNames(typeof(Stat)).Length];

    private void Awake()
    {
        Instance = this;
    }

    public void UpdateStat(Stat stat, int amount)
    {
        // Adds the amount as given, so a negative amount lowers the counter.
        stats[(int)stat] += amount;
    }
}
