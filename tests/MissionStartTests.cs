/*
 * Starts levels with Program.Start and steps through loading by hand. The tests check the frozen
 * wait for Enter, the first tutorial, objective, money ratio and music, the tutorials held in the
 * save, and the error log and fallback HUD of a missing level file.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class MissionStartTests : Play
{
    [Fact]
    public void LevelLoadsAndTheWorldWaitsForInput()
    {
        Program.Start(new[] { "Downtown" });
        // Four seconds in, the level waits for Enter with time frozen, and each road section
        // already has nodes.
        Assert.Contains("continuePrompt: PRESS ENTER", Run("wait 4"));
        Assert.Equal(0f, Time.timeScale);
        Assert.All(UnityEngine.Object.FindObjectsOfType<RoadSection>(), r => Assert.NotEmpty(r.nodes));

        Run("UIEnter");
        // Two seconds after Enter the loading screen is gone and the monster has grown to full
        // scale.
        string screen = Run("wait 2");
        Assert.DoesNotContain("loadingScreen", screen);
        Assert.Contains("tutorialPanel: CAUSE DAMAGE TO EARN FUNDING", screen);
        Assert.Contains("objectiveDisplay: CAUSE $10,000 IN DAMAGE", screen);
        Assert.Contains("tokenRatioDisplay: $1,000", screen);
        Assert.Contains("progressFill: 0.00", screen);
        Assert.Equal(Vector3.one, MonsterManager.Instance.activeMonster.transform.localScale);
        Assert.Equal("DowntownTheme", MusicManager.Instance.musicSource.clip.name);
        Assert.True(MusicManager.Instance.musicSource.isPlaying);

        // A second Enter closes the tutorial, and the save records it as done.
        Assert.DoesNotContain("tutorialPanel", Run("UIEnter"));
        Assert.Contains(TutorialManager.TutorialType.Destruction, SaveManager.Instance.completedTutorials);
    }

    [Fact]
    public void MissingLevelIsLoggedAndTheMissionGoesOn()
    {
        // Debug.LogError writes to Console.Error, so redirecting it here captures the load error.
        StringWriter errors = new StringWriter();
        Console.SetError(errors);
        string screen = Begin("Custom", "missing.lvl");
        Assert.Contains("Unable to load the mission level", errors.ToString());
        Assert.Contains("tokenRatioDisplay: -", screen);
        Assert.DoesNotContain("enemyWaveFill", screen);
        Assert.DoesNotContain("missionTimerDisplay", screen);
    }

    [Fact]
    public void SystemTutorialsShowAsTheSaveHasThem()
    {
        Program.Start(new[] { "Arena" });
        // Both are set before Enter; with survival tutorials done and a special upgrade held, the
        // special-ability tutorial is expected instead of the first one.
        SaveManager.Instance.completedTutorials.Add(TutorialManager.TutorialType.SurvivalMissions);
        MonsterManager.Instance.activeMonster.GetComponent<MonsterData>().specialUpgrade = new GameObject("Claws");
        Run("wait 4");
        Run("UIEnter");
        Assert.Contains("tutorialPanel: USE YOUR SPECIAL ABILITY", Run("wait 2"));
    }

    [Fact]
    public void RandomMusicSettingPicksAClip()
    {
        SettingsManager.randomMusic = true;
        Begin("Downtown");
        Assert.Contains(MusicManager.Instance.musicSource.clip, MusicManager.Instance.musicClips);
    }
}
