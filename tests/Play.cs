using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test plays from the example's start, on a fresh world
public abstract class Play
{
    protected Play()
    {
        SettingsManager.noDismemberment = false;
        SettingsManager.damageScaling = 0;
        SettingsManager.waveIntervals = 0;
        SettingsManager.randomMusic = false;
        MissionManager.playWithOriginalMissionType = false;
    }

    protected static GameplayManager Game => GameplayManager.Instance;

    protected static string Run(string line) => Program.Run(line);

    protected static string Begin(params string[] args)
    {
        Program.Start(args);
        return Enter();
    }

    // Through the loading screen, the growth and the first tutorial
    protected static string Enter()
    {
        Run("wait 4");
        Run("UIEnter");
        Run("wait 2");
        return Run("UIEnter");
    }
}
