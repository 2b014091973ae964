/*
 * Each test starts a level through Play's Begin, sends input and commands as Run lines, and checks
 * the returned screen text, where shown elements appear as a name, a colon and their text. It also
 * reads time scale, mixer volume, cameras and HUD state straight from the managers.
 */
using UnityEngine;
using Xunit;

public class HudTests : Play
{
    /// <summary>
    /// Reads the GameSFX mixer parameter; the tests expect -80 while paused and 0 while playing.
    /// </summary>
    private static float GameVolume()
    {
        AudioManager.Instance.sfxGameGroup.audioMixer.GetFloat("GameSFX", out float volume);
        return volume;
    }

    [Fact]
    public void PauseFreezesAndMutesUntilResumed()
    {
        Begin("Downtown");
        Assert.Contains("pauseMenu: PAUSED", Run("UIPause"));
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(-80f, GameVolume());
        // A second UIPause closes the menu and brings back running time and sound.
        Assert.DoesNotContain("pauseMenu", Run("UIPause"));
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(0f, GameVolume());

        // A world frozen before the pause stays frozen and muted on resume
        Time.timeScale = 0f;
        Game.PauseGame(true);
        Game.PauseGame(false);
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(-80f, GameVolume());
    }

    [Fact]
    public void PhotoModeFromPlayAndFromThePauseMenu()
    {
        Begin("Downtown");
        string screen = Run("Game_PhotoMode");
        Assert.Contains("photoModeUI: PHOTO MODE", screen);
        Assert.DoesNotContain("scoreDisplay", screen);
        Assert.DoesNotContain("pauseMenu", screen);
        Assert.True(PhotoCamera.Instance.GetComponent<Camera>().enabled);
        // In photo mode the right toggle hides its panel and UIPause opens no menu. UICancel then
        // leaves photo mode, bringing back the score display, running time and the gameplay
        // camera.
        Assert.DoesNotContain("photoModeUI", Run("UI_RightToggle"));
        Assert.DoesNotContain("pauseMenu", Run("UIPause"));
        Assert.Contains("scoreDisplay", Run("UICancel"));
        Assert.Equal(1f, Time.timeScale);
        Assert.True(GameplayCamera.Instance.GetCamera().enabled);

        // Photo mode is started over an open pause menu; cancelling it must not show the menu
        // again, and time must run.
        Run("UIPause");
        Game.StartPhotoMode();
        Assert.DoesNotContain("pauseMenu", Run("UICancel"));
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void DamageShowsItsHazardUnlessTheCameraIsOverridden()
    {
        Begin("Downtown");
        string screen = Run("DisplayDamage Electricity");
        Assert.Contains("damageDisplay plays DamageHit", screen);
        Assert.Contains("hazardIndicator: 1.00 ElectricityIcon", screen);
        // With the camera overridden, Fire damage leaves the indicator on the earlier
        // ElectricityIcon.
        GameplayCamera.Instance.manualOverride = true;
        Assert.Contains("ElectricityIcon", Run("DisplayDamage Fire"));
    }

    [Fact]
    public void HudVisibilityBigTextAndPlayerHud()
    {
        Begin("Downtown");
        Game.ToggleHUDVisibility(false);
        Assert.Equal(0f, Game.HUD.GetComponent<CanvasGroup>().alpha);
        Assert.Contains("bigText: RAMPAGE", Run("SetBigText RAMPAGE"));
        // The HUD is hidden by hand; asking for it by index brings its experience label back on
        // screen.
        Game.playerHUDs[0].gameObject.SetActive(false);
        Assert.Contains("expLabel", Run("GetPlayerHUD 0"));
    }

    [Fact]
    public void ExperienceRaisesTheResearchLevel()
    {
        Begin("Downtown");
        // Level 2 is expected between 29 and 31 seconds after entering. The Training level shows
        // an empty label.
        Assert.Contains("expLabel: RESEARCH LEVEL 1", Run("wait 29"));
        Assert.Contains("expLabel: RESEARCH LEVEL 2", Run("wait 2"));

        Begin("Training");
        Assert.Contains("expLabel: \n", Run("wait 31"));
    }

    [Fact]
    public void CheatSettingsMarkTheRun()
    {
        Begin("Downtown");
        Assert.False(Game.cheating);
        // Play's constructor clears this setting for each test, so it only takes effect at the
        // second Begin.
        SettingsManager.noDismemberment = true;
        Begin("Downtown");
        Assert.True(Game.cheating);
    }
}
