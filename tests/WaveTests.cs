/*
 * Checks the mission clocks and enemy waves over long waits: the speed clock, the survival zone
 * countdown, wave times and counts under the interval setting, and where a wave enters, on a road
 * or near the camera. Enemies are counted with FindObjectsOfType, which sees only active objects.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class WaveTests : Play
{
    [Fact]
    public void SpeedClockRunsOutUnlessWon()
    {
        // Highway shows a 1:29 clock once entered and times out within 90 more seconds, unless the
        // mission is completed first.
        Assert.Contains("missionTimerDisplay: 1:29", Begin("Highway"));
        Assert.Contains("result: TIME UP", Run("wait 90"));

        Begin("Highway");
        Run("MissionComplete");
        string screen = Run("wait 90");
        Assert.DoesNotContain("missionTimerDisplay", screen);
        Assert.DoesNotContain("result:", screen);
    }

    [Fact]
    public void LeavingTheSurvivalZoneCountsDown()
    {
        Begin("Arena");
        PlayerController monster = Game.GetActivePlayers()[0];
        Renderer terrain = Game.terrainEditor.GetComponentInChildren<Renderer>();
        monster.transform.position = new Vector3(100f, 0f, 0f);
        monster.energy = 0f;
        // With no energy left, the countdown does not start.
        Assert.DoesNotContain("RETURN TO THE ZONE", Run("wait 0.1"));
        monster.energy = 100f;
        Assert.Contains("objectiveDisplay: RETURN TO THE ZONE IN 5", Run("wait 0.1"));
        // Outside the zone with energy, the countdown starts at 5 and turns the terrain red; two
        // seconds later it reads 3.
        Assert.Equal(Color.red, terrain.material.color);
        Assert.Contains("objectiveDisplay: RETURN TO THE ZONE IN 3", Run("wait 2"));

        monster.transform.position = Vector3.zero;
        // Back in the zone, the objective and terrain colour return. Leaving again starts a fresh
        // count, which runs out within 5.5 s as an abandoned zone.
        Assert.Contains("objectiveDisplay: SURVIVE THE CLOCK", Run("wait 0.1"));
        Assert.Equal(Color.white, terrain.material.color);
        monster.transform.position = new Vector3(100f, 0f, 0f);
        Assert.Contains("result: ZONE ABANDONED", Run("wait 5.5"));
    }

    [Fact]
    public void SurvivalSendsAWaveAtOnceAndItsClockCompletesTheMission()
    {
        Begin("Arena");
        // Arena sends its first vehicle right after Enter, and its 60 s clock completes the
        // mission.
        Assert.Single(Object.FindObjectsOfType<EnemyVehicle>());
        Assert.Contains("MISSION SUCCESS!", Run("wait 60"));
    }

    [Fact]
    public void WaveComesOnTheNearestOffscreenRoadOneEnemyASecond()
    {
        Begin("Downtown");
        // Sections from x -40 to 40 are on screen, the one at x 60 is a tunnel, and at x 45 the
        // monster is within 10 of the one at x 50
        Game.GetActivePlayers()[0].transform.position = new Vector3(45f, 0f, 0f);
        // The wave arrives within 20.5 s; its soldier follows a second later, on the ground.
        Run("wait 20.5");
        EnemyVehicle tank = Object.FindObjectsOfType<EnemyVehicle>()[0];
        Assert.Equal(new Vector3(-50f, 0f, 0f), tank.target.parent.position);
        Assert.Null(Soldier());
        Run("wait 1");
        Assert.Equal(0f, Soldier().position.y);
    }

    /// <summary>
    /// Finds the active soldier clone by name, or gives null if none has spawned.
    /// </summary>
    private static Transform Soldier()
    {
        return Array.Find(Object.FindObjectsOfType<Transform>(), t => t.gameObject.name == "Soldier(Clone)");
    }

    [Fact]
    public void WavesFollowTheIntervalSetting()
    {
        SettingsManager.waveIntervals = 1;
        Begin("Downtown");
        // With interval setting 1 the first wave comes between 39 and 41 s. With setting 3, Arena
        // sends none within 100 s.
        Run("wait 39");
        Assert.Empty(Object.FindObjectsOfType<EnemyVehicle>());
        Run("wait 2");
        Assert.Single(Object.FindObjectsOfType<EnemyVehicle>());

        SettingsManager.waveIntervals = 3;
        Begin("Arena");
        Run("wait 100");
        Assert.Empty(Object.FindObjectsOfType<EnemyVehicle>());
    }

    [Fact]
    public void LastWaveRepeatsToEightThenCleanupWaves()
    {
        Begin("Downtown");
        // Vehicles: 1 in the first wave, 2 in the second and up to the eighth, then 1
        Run("wait 164");
        Assert.Equal(15, Object.FindObjectsOfType<EnemyVehicle>().Length);
        Run("wait 20");
        Assert.Equal(16, Object.FindObjectsOfType<EnemyVehicle>().Length);
    }

    [Fact]
    public void RandomRoadWhenNoneIsOffscreen()
    {
        Begin("Downtown");
        // A 170 degree view puts every road on screen. Debug.Log writes to Console.Out, so the
        // fallback message is captured, and the tank still gets a road section.
        GameplayCamera.Instance.GetCamera().fieldOfView = 170f;
        StringWriter log = new StringWriter();
        Console.SetOut(log);
        Run("wait 21");
        Assert.Contains("No road was found offscreen", log.ToString());
        Assert.NotNull(Object.FindObjectsOfType<EnemyVehicle>()[0].target.parent.GetComponent<RoadSection>());
    }

    [Fact]
    public void EnemiesComeNearTheCameraWithoutRoads()
    {
        Program.Start(new[] { "Training" });
        EnemyWave wave = ScriptableObject.CreateInstance<EnemyWave>();
        GameObject tank = new GameObject("Tank");
        tank.AddComponent<EnemyVehicle>();
        wave.enemies = new[] { tank, new GameObject("Soldier") };
        // A hand-made wave of a tank and a bare soldier on the Training level, which the test uses
        // as a level without roads.
        MissionManager.Instance.GetCurrentMission().escalations = new[] { new Mission.Escalation { enemyWave = wave } };
        Enter();
        Run("wait 21");
        Transform camera = GameplayCamera.Instance.transform;
        Vector3 soldier = Soldier().position;
        // The spot five units behind the camera at ground height. camera.forward may tilt, so the
        // height is flattened again before the distance check.
        Vector3 expected = new Vector3(camera.position.x, 0f, camera.position.z) - camera.forward * 5f;
        Assert.InRange(Vector3.Distance(soldier, new Vector3(expected.x, 0f, expected.z)), 0f, 1f);
    }
}
