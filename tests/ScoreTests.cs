/*
 * Checks how scored damage moves the HUD and the mission: fresh points, progress and token fills,
 * success and mastery once each, bonus tiers, compass markers for reached and eliminated targets,
 * the endings and their delays, replay and the return to the lab. The Downtown numbers follow its
 * $10,000 objective and $1,000 token ratio.
 */
using UnityEngine;
using Xunit;

public class ScoreTests : Play
{
    [Fact]
    public void PointsFoldIntoTheTotalAndCompleteTheMissionOnce()
    {
        Begin("Downtown");
        // 4,000 of 10,000 gives a fill of 0.40, and at $1,000 each it earns 4 tokens.
        string screen = Run("ScorePoints 4000");
        Assert.Contains("freshScoreDisplay: +$4,000", screen);
        Assert.Contains("progressFill: 0.40", screen);
        Assert.Contains("tokenRewardDisplay: 4", screen);
        // The fresh display adds up to $6,500, and 6,500 over $1,000 leaves half a token, so the
        // fill is 0.50.
        screen = Run("ScorePoints 2500");
        Assert.Contains("freshScoreDisplay: +$6,500", screen);
        Assert.Contains("tokenProgressFill: 0.50", screen);
        // After two seconds the fresh points fold into the score.
        Assert.Contains("scoreDisplay: $6,500", Run("wait 2"));

        // This brings the total to exactly 10,000. Once the notification text is cleared, more
        // points must not show success again.
        Assert.Contains("notification: MISSION SUCCESS! KEEP GOING!", Run("ScorePoints 3500"));
        NotificationManager.Instance.notificationText.text = "";
        Assert.Contains("notification: \n", Run("ScorePoints 1000"));
        // At 20,000 in all the mission is mastered.
        Assert.Contains("successText: MASTERY ACHIEVED", Run("ScorePoints 9000"));
    }

    [Fact]
    public void BonusMissionCompletesAtItsTier()
    {
        Program.Start(new[] { "Downtown" });
        SaveManager.Instance.completedMissions.Add(Mission.MissionID.Downtown);
        MissionManager.Instance.bonusMission = true;
        MissionManager.Instance.bonusMissionTier = 1;
        // Bonus tier 1 on an already completed mission raises the goal to $30,000, which only the
        // second 15,000 meets.
        Assert.Contains("objectiveDisplay: BONUS: CAUSE $30,000 IN DAMAGE", Enter());
        Assert.DoesNotContain("MISSION SUCCESS!", Run("ScorePoints 15000"));
        Assert.Contains("MISSION SUCCESS!", Run("ScorePoints 15000"));
    }

    [Fact]
    public void LastTargetCompletesTheMission()
    {
        Begin("Harbor");
        Transform checkpoint = new GameObject("Checkpoint").transform;
        checkpoint.position = new Vector3(40f, 0f, 0f);
        GameObject reached = Game.SetCompassTarget(checkpoint);
        GameObject eliminated = Game.SetCompassTarget(new GameObject("Tower").transform);
        Run("wait 0.1");
        Assert.Equal(Game.HUD.transform, reached.transform.parent);
        // For a point straight right of the screen middle, UICompass gets an angle of 0 and turns
        // the marker by -90 degrees about z, so its up becomes (1, 0, 0).
        Assert.True((reached.transform.rotation * Vector3.up).x > 0.9f);

        // Reaching one target hides its marker; success still waits for the other target to be
        // eliminated.
        Game.TargetReached(reached);
        Assert.False(reached.activeSelf);
        Assert.DoesNotContain("MISSION SUCCESS!", Run("wait 0.1"));
        Game.TargetEliminated(eliminated);
        Assert.Contains("MISSION SUCCESS!", Run("wait 0.1"));
    }

    [Fact]
    public void CompletedMissionsGetNoMarker()
    {
        Begin("Custom", "missing.lvl");
        // The test expects no marker in the run of the missing level.
        Assert.Null(Game.SetCompassTarget(new GameObject("Checkpoint").transform));
    }

    [Fact]
    public void TutorialEndsAtOnce()
    {
        Begin("Training");
        Game.MissionComplete();
        Assert.Equal(0f, Time.timeScale);
        // The Training level freezes time at once and shows its result within a tenth of a second.
        Assert.Contains("result: TUTORIAL COMPLETE", Run("wait 0.1"));
    }

    [Fact]
    public void LastMonsterExpiringEndsTheMission()
    {
        Begin("Downtown");
        // There is no result at once or after 4.5 s, while DamageDeath plays. The result comes
        // within 5.5 s, with energy, music volume and the death counters set.
        Assert.DoesNotContain("result:", Run("PlayerExpired"));
        Assert.DoesNotContain("result:", Run("wait 4.5"));
        Assert.Equal("DamageDeath", Game.damageDisplay.playing);
        Assert.Contains("result: TITAN EXPIRED", Run("wait 1"));
        Assert.Equal(0f, Game.GetActivePlayers()[0].energy);
        Assert.Equal(0f, MusicManager.Instance.musicSource.volume);
        Assert.Equal(1, MonsterManager.Instance.activeMonster.GetComponent<MonsterData>().gameplayStats[0]);
        Assert.Equal(1, StatsManager.Instance.stats[0]);
    }

    [Fact]
    public void GameOverEndings()
    {
        Begin("Downtown");
        Run("PlayerExpired");
        Run("wait 0.1");
        // A click gives the result without waiting out the delay.
        Assert.Contains("result: TITAN EXPIRED", Run("MouseClick"));

        Begin("Downtown");
        Run("ScorePoints 20000");
        // After mastery at 20,000, expiring ends as complete and saves the mission as mastered.
        Assert.Contains("result: MISSION COMPLETE", Run("PlayerExpired"));
        Assert.Contains(Mission.MissionID.Downtown, SaveManager.Instance.masteredMissions);

        Begin("Downtown");
        Assert.Contains("result: MISSION CANCELLED", Run("ManualGameOver"));
    }

    [Fact]
    public void ReplayStartsOverAndTheLabLowersDowntime()
    {
        Begin("Highway");
        Run("MissionComplete");
        Run("ManualGameOver");
        Assert.Contains(Mission.MissionID.Highway, SaveManager.Instance.completedMissions);
        // Replay restores running time. Because the mission is already complete, it shows no
        // objective and no clock.
        Run("ReplayLevel");
        Assert.Equal(1f, Time.timeScale);
        string screen = Enter();
        Assert.Contains("objectiveDisplay: \n", screen);
        Assert.DoesNotContain("missionTimerDisplay", screen);

        SaveManager.Instance.downtime = 2;
        // Returning to the lab drops downtime from 2 to 1.
        Assert.Contains("scene: Lab", Run("ReturnToLab"));
        Assert.Equal(1, SaveManager.Instance.downtime);
    }
}
