/*
 * Runs one mission scene from level load to game over. The Start coroutine loads the level file,
 * holds for a button press, plays each monster's grow-up sequence, starts the music and any
 * tutorials, and sets missionStarted last. From then on, Update drives pausing, photo mode, the
 * Speed and Survival clocks, the Survival zone check, enemy waves and experience. Points arrive
 * through ScorePoints, which updates the HUD and checks the mission's goal and mastery.
 * MissionComplete and GameOver share the missionSuccess and gameover flags so each takes effect
 * once, and other objects reach the manager through the static Instance set in Awake.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Rewired;

public class GameplayManager : MonoBehaviour {

    // Singleton
    public static GameplayManager Instance;

    /// <summary>
    /// Time scale captured when the pause menu opens and restored when it closes. If it was already
    /// 0 (for example after a tutorial mission completes), game SFX stay muted on resume.
    /// </summary>
    private float pausedTimeScale;

    /// <summary>
    /// Guards PauseGame so repeated pause or unpause requests change nothing.
    /// </summary>
    private bool paused;

    public GameObject HUD;

    public GameObject pauseMenuRoot;

    public GameOverScreen gameOverScreen;

    [Header("Mission HUD")]
    public TMP_Text scoreDisplay;
    public TMP_Text freshScoreDisplay;
    public TMP_Text objectiveDisplay;
    public TMP_Text missionTimerDisplay;
    public GameObject bigText;
    /// <summary>
    /// Dollar amount currently shown in scoreDisplay. It lags behind currentScore and catches up in
    /// TallyScoreDisplay.
    /// </summary>
    private int currentScoreDisplayAmount;
    /// <summary>
    /// Points scored since the last tally, shown as "+$" beside the score.
    /// </summary>
    private int activeFreshScore;
    /// <summary>
    /// Counts down in Update. Each score resets it to freshScoreDuration, so a tally starts one
    /// second after the last points arrive.
    /// </summary>
    private float freshScoreTimer;
    private float freshScoreDuration = 1f;
    public GameObject uiCompassPrefab;

    [Header("Token Rewards")]
    public TMP_Text tokenRewardDisplay;
    public TMP_Text tokenRatioDisplay;
    public Image tokenProgressFill;

    public Image progressFill;

    public Image enemyWaveFill;

    public GameObject loadingContinuePrompt;

    /// <summary>
    /// Recreated in Start with a limit of 0 for each mission.
    /// </summary>
    public static SoftJointLimit stiffJoints;

    public GameObject terrainEditor;

    public Animator damageDisplay;

    [HideInInspector]
    public bool gameover;

    /// <summary>
    /// Becomes true only at the very end of Start. Update's gameplay logic and ScorePoints ignore
    /// everything before that.
    /// </summary>
    private bool missionStarted;

    public GameObject photoModeUI;

    public static string monsterLayer = "Organism";

    public PlayerHUD[] playerHUDs;

    public AudioClip gameOverSFX;
    public AudioClip missionIntroSFX;
    public AudioClip missionSuccessSFX;

    public LayerMask groundMask;

    [HideInInspector]
    public bool cheating = false;

    // Escalation
    private int currentEscalationLevel;
    /// <summary>
    /// Assigned during the grow-up loop in Start. The tutorial checks that follow read it.
    /// </summary>
    private PlayerController playerOneController;

    [Header("Bonus Objectives")]
    public TMP_Text bonusObjectiveDisplay;

    // Hazard indication
    public Animator hazardIndicator;

    public Sprite[] hazardIcons;

    private bool bonusUnlocked;

    private bool hudVisible = true;

    /// <summary>
    /// Starts as the number of PlayerControllers found in Start. PlayerExpired decrements it, and
    /// the game ends when it reaches 0.
    /// </summary>
    private int activePlayers = 1;

    private PlayerController[] activePlayerControllers = new PlayerController[0];

    private int currentScore;
    
    /// <summary>
    /// Seconds between enemy waves, mapped from the wave interval setting in Start.
    /// </summary>
    private float waveIntervals = 20f;
    /// <summary>
    /// Seconds left on the Speed or Survival clock. It starts at mission.targetScore.
    /// </summary>
    private float missionTimer;
    /// <summary>
    /// Seconds since the last wave, compared against waveIntervals in ManageEnemyWaves.
    /// </summary>
    private float enemyWaveTimer;

    /// <summary>
    /// Static, so it survives scene reloads. Start sets it false before loading and true once roads
    /// and power are configured.
    /// </summary>
    public static bool levelLoaded;

    /// <summary>
    /// Compass markers handed out by SetCompassTarget. Removing the last one completes the mission.
    /// </summary>
    private List<GameObject> targetMarkers = new List<GameObject>();

    /// <summary>
    /// Also true for custom missions. It hides the clock, suppresses compass markers and skips the
    /// Damage goal check.
    /// </summary>
    private bool missionPreviouslyCompleted;
    private bool masteryAchieved;

    /// <summary>
    /// Set once by MissionComplete and never cleared. It turns later deaths into a "MISSION
    /// COMPLETE" result.
    /// </summary>
    private bool missionSuccess;

    public Animator missionSuccessText;

    private Mission mission;

    public Tutorial bonusMissionTutorial;
    public Tutorial specialAbilitiesTutorial;
    public Tutorial specialPowersTutorial;
    public Tutorial survivalTutorial;
    public Tutorial checkpointTutorial;
    public Tutorial targetTutorial;

    /// <summary>
    /// Cached once in Start after the level loads. EscalateMission searches it for spawn points.
    /// </summary>
    private RoadSection[] roads;

    /// <summary>
    /// The running out-of-bounds countdown, or null when none has been started.
    /// </summary>
    private Coroutine oobCount;

    private void Awake()
    {
        // Make this a singleton
        Instance = this;

        // If any "cheats" are active, notify player their score won't submit
        if (SettingsManager.noDismemberment || 
            SettingsManager.damageScaling > 0 || 
            SettingsManager.waveIntervals > 0)
        {
            // Awake runs before any Start in the scene, so Instance and this flag are ready before
            // other objects' Start methods use them.
            cheating = true;
        }
    }

    /// <summary>
    /// Creates a compass marker that points at newTarget and tracks it in targetMarkers. It returns
    /// null when the mission was already completed, so callers must handle null. The returned
    /// marker is what callers later pass to TargetEliminated or TargetReached.
    /// </summary>
    public GameObject SetCompassTarget(Transform newTarget)
    {
        if (missionPreviouslyCompleted)
        {
            return null;
        }

        GameObject newMarker = Instantiate(uiCompassPrefab);
        // Assigning transform.parent keeps the world pose, so the local position, rotation and
        // scale are reset afterwards to place the marker at the HUD origin.
        newMarker.transform.parent = HUD.transform;
        newMarker.transform.localPosition = Vector3.zero;
        newMarker.transform.rotation = Quaternion.identity;
        newMarker.transform.localScale = Vector3.one;

        targetMarkers.Add(newMarker);
        newMarker.GetComponent<UICompass>().SetTarget(newTarget);

        return newMarker;
    }

    /// <summary>
    /// Completes the mission once no markers remain, unless the game is already over.
    /// MissionComplete ignores repeat calls.
    /// </summary>
    public void TargetEliminated(GameObject target)
    {
        targetMarkers.Remove(target);
        if (targetMarkers.Count <= 0 && !gameover)
        {
            MissionComplete();
        }
    }

    public void TargetReached(GameObject target)
    {
        targetMarkers.Remove(target);
        // Unlike TargetEliminated, this also deactivates the object that was passed in.
        target.SetActive(false);
        if (targetMarkers.Count <= 0 && !gameover)
        {
            MissionComplete();
        }
    }

    IEnumerator Start()
    {
        // Game SFX stay muted through loading and the input hold, and are unmuted after the button
        // press.
        AudioManager.Instance.MuteGameSFX(true);

        if (SceneLoader.Instance != null)
        {
            SceneLoader.Instance.ResetForLoad();
        }

        // Time might be frozen unexpectedly, set it back to 1
        Time.timeScale = 1f;

        // Retrieve mission info
        mission = MissionManager.Instance.GetCurrentMission();

        // Get local copies of clutch-y variables for easy access
        if (mission.missionID == Mission.MissionID.Custom)
        {
            // Custom missions count as completed and mastered
            missionPreviouslyCompleted = true;
            masteryAchieved = true;
        }
        else
        {
            // Replays with playWithOriginalMissionType behave like a first run, so the original
            // objective, clock and progress bar come back.
            missionPreviouslyCompleted = (SaveManager.Instance.IsMissionCompleted(mission.missionID) && !MissionManager.playWithOriginalMissionType);
            masteryAchieved = SaveManager.Instance.IsMissionMastered(mission.missionID);
        }

        // With no mastery reward there is nothing to earn, so the mastery announcement in
        // ScorePoints is suppressed.
        if (mission.masteryUpgradeReward == null)
        {
            masteryAchieved = true;
        }

        if (mission.missionType == Mission.MissionType.Speed || mission.missionType == Mission.MissionType.Survival)
        {
            // Time trial missions only display the timer until they are first completed
            if (!missionPreviouslyCompleted)
            {
                missionTimerDisplay.gameObject.SetActive(true);
                // For clocked missions targetScore is the time limit in seconds. For example, 150
                // shows "2:30".
                missionTimer = mission.targetScore;
                UpdateTimerDisplay();
            }
        }
        else if (mission.missionType == Mission.MissionType.Damage)
        {
            // Damage missions only display progress until they are first completed, or during bonus missions
            if (!missionPreviouslyCompleted || MissionManager.Instance.IsBonusMission())
            {
                progressFill.transform.parent.gameObject.SetActive(true);
            }
        }

        // Don't display enemy wave fill if it's not an offensive mode
        if (mission.escalations.Length == 0)
        {
            enemyWaveFill.transform.parent.gameObject.SetActive(false);
        }

        tokenProgressFill.fillAmount = 0f;

        // Display token earning rate
        if (mission.missionType != Mission.MissionType.Tutorial && mission.missionType != Mission.MissionType.Custom)
        {
            // tokenRatio is the number of points per token. "N0" adds thousands separators, so
            // 5000 shows "$5,000".
            tokenRatioDisplay.text = "$" + mission.tokenRatio.ToString("N0");
        }
        else
        {
            tokenRatioDisplay.text = "-";
        }

        // Change enemy wave intervals based on cheats
        waveIntervals = SettingsManager.waveIntervals;
        // The integer part of the setting picks the interval: 0 gives 20 s, 1 gives 40 s, 2 gives
        // 60 s, and 3 gives 100000 s, which effectively stops waves. Any other value keeps the raw
        // setting as the interval in seconds.
        switch ((int)waveIntervals)
        {
            case 0:
                waveIntervals = 20f;
                break;
            case 1:
                waveIntervals = 40f;
                break;
            case 2:
                waveIntervals = 60f;
                break;
            case 3:
                waveIntervals = 100000f;
                break;
        }

        // Fill out the objective display
        SetObjectiveDisplay();

        // Reset here because the static value keeps the previous mission's true.
        levelLoaded = false;

        stiffJoints = new SoftJointLimit();
        stiffJoints.limit = 0;

        // Game is not over when the mission begins
        gameover = false;
        
        // Load the level
        string levelPath = Application.streamingAssetsPath + "/Levels/" + MissionManager.Instance.currentMissionID.ToString() + ".lvl";
        if (MissionManager.Instance.currentMissionID == Mission.MissionID.Custom)
        {
            levelPath = MissionManager.Instance.customMissionPath;
        }

        Transform[] cityParents;
        bool loaded = LevelLoader.LoadLevel(levelPath, terrainEditor, out cityParents);
        if (!loaded)
        {
            // A failed load is only logged, and the sequence goes on with whatever was loaded.
            Debug.LogError("Unable to load the mission level");
        }
        LevelEditor.ConfigureRoads();
        LevelEditor.ConfigureRoadNodes();
        // Roads and their nodes are configured before this frame ends; power is configured only
        // afterwards.
        yield return new WaitForEndOfFrame();
        
        LevelEditor.ConfigurePower();
        // Cached once, so roads created after this point are never used as enemy spawn points.
        roads = FindObjectsOfType<RoadSection>();

        levelLoaded = true;

        // Wait for citizens to deactivate
        yield return new WaitForSeconds(3f);

        // Initial focus on the controller
        activePlayerControllers = FindObjectsOfType<PlayerController>();
        activePlayers = activePlayerControllers.Length;
        GameplayCamera.Instance.SnapToTarget();

        // Create RenderTexture for footprints
        FootPrinter.Instance.MakeFootprintTexture();

        // Show a continue prompt
        if (SceneLoader.Instance != null)
        {
            SceneLoader.Instance.ShowContinuePrompt();
        }

        // Loop until player presses a button
        bool holdForInput = true;
        // Time scale is forced to 0 every frame so nothing simulates while waiting. yield return
        // null still resumes every frame at scale 0, which is why the earlier scaled
        // WaitForSeconds had to come before this loop. Only player one's input is read.
        while (holdForInput)
        {
            Time.timeScale = 0;
            if (PlayerManager.Instance.PlayerOne().GetButtonDown("UIEnter") ||
                PlayerManager.Instance.PlayerOne().GetButtonDown("MouseClick"))
            {
                holdForInput = false;
                Time.timeScale = 1f;
            }

            yield return null;
        }

        // Unload loading screen if present
        if (SceneLoader.Instance != null)
        {
            SceneLoader.Instance.Disable();
        }

        // Resume sound
        AudioManager.Instance.MuteGameSFX(false);

        // The HUD stays hidden until the last grow-up sequence finishes.
        HUD.SetActive(false);

        // Play growth sequence, last one plays with SFX
        for (int i = 0; i < activePlayerControllers.Length; i++)
        {
            if (activePlayerControllers[i].GetPlayerIndex() == 0)
            {
                // Grab a reference to player 1 for certain things
                playerOneController = activePlayerControllers[i];
            }

            Mutator m = activePlayerControllers[i].GetComponent<Mutator>();
            if (i == activePlayerControllers.Length - 1)
            {
                AudioManager.Instance.PlayOneoffSound(missionIntroSFX, 1f, 1f);
                yield return StartCoroutine(m.GrowUp(true));
            }
            else
            {
                StartCoroutine(m.GrowUp(false));
            }
        }

        HUD.SetActive(true);

        // Play associated music
        AudioClip missionMusic = mission.missionMusic;
        // The random-music setting overrides the mission's own track.
        if (SettingsManager.randomMusic)
        {
            missionMusic = MusicManager.Instance.NewRandomClip();
        }
        MusicManager.Instance.NewMissionMusic(missionMusic);

        // Set all applicable gameplay variables
        if (mission.missionType == Mission.MissionType.Survival)
        {
            // Survival starts the wave timer full, so the first wave fires on the first gameplay
            // Update. Other mission types wait a full interval. Skipped when waves are disabled
            // (100000).
            if (waveIntervals < 100000)
            {
                enemyWaveTimer = waveIntervals;
            }
        }

        if (mission.missionStartTutorial != null)
        {
            // Shown when the tutorial has not been completed yet, and always in Tutorial missions.
            bool showMissionTutorial = !SaveManager.Instance.IsTutorialCompleted(mission.missionStartTutorial.tType) || mission.missionType == Mission.MissionType.Tutorial;
            if (showMissionTutorial)
            {
                TutorialManager.Instance.DisplayGameplayTutorial(mission.missionStartTutorial);
            }
        }

        // Activate system tutorials
        if (MissionManager.Instance.IsBonusMission() &&
            !TutorialManager.Instance.tutorialActive &&
            !SaveManager.Instance.IsTutorialCompleted(TutorialManager.TutorialType.BonusMissions))
        {
            TutorialManager.Instance.DisplayGameplayTutorial(bonusMissionTutorial);
        }

        if (!TutorialManager.Instance.tutorialActive &&
            playerOneController.GetComponent<MonsterData>().HasSpecialUpgrade() &&
            !SaveManager.Instance.IsTutorialCompleted(TutorialManager.TutorialType.SpecialAbilities))
        {
            TutorialManager.Instance.DisplayGameplayTutorial(specialAbilitiesTutorial);
        }

        if (!TutorialManager.Instance.tutorialActive &&
            playerOneController.GetComponent<MonsterData>().HasPowerUpgrade() &&
            !SaveManager.Instance.IsTutorialCompleted(TutorialManager.TutorialType.SpecialPowers))
        {
            TutorialManager.Instance.DisplayGameplayTutorial(specialPowersTutorial);
        }

        if (!TutorialManager.Instance.tutorialActive)
        {
            switch (mission.missionType)
            {
                case Mission.MissionType.Speed:
                    if (!SaveManager.Instance.IsTutorialCompleted(TutorialManager.TutorialType.CheckpointMissions))
                    {
                        TutorialManager.Instance.DisplayGameplayTutorial(checkpointTutorial);
                    }
                    break;
                case Mission.MissionType.Target:
                    if (!SaveManager.Instance.IsTutorialCompleted(TutorialManager.TutorialType.TargetMissions))
                    {
                        TutorialManager.Instance.DisplayGameplayTutorial(targetTutorial);
                    }
                    break;
                case Mission.MissionType.Survival:
                    if (!SaveManager.Instance.IsTutorialCompleted(TutorialManager.TutorialType.SurvivalMissions))
                    {
                        TutorialManager.Instance.DisplayGameplayTutorial(survivalTutorial);
                    }
                    break;
            }
        }

        // Set last, so pausing, clocks, waves and scoring only begin after the intro and tutorials
        // are dispatched.
        missionStarted = true;
    }

    /// <summary>
    /// Shows the primary goal on a first completion attempt (or with playWithOriginalMissionType).
    /// Otherwise it shows the current bonus tier's damage goal, or leaves the text blank.
    /// </summary>
    private void SetObjectiveDisplay()
    {
        if (!SaveManager.Instance.IsMissionCompleted(mission.missionID) || MissionManager.playWithOriginalMissionType)
        {
            switch (mission.missionType)
            {
                case Mission.MissionType.Damage:
                    objectiveDisplay.text = "CAUSE $" + mission.targetScore.ToString("N0") + " IN DAMAGE";
                    break;
                case Mission.MissionType.Speed:
                    objectiveDisplay.text = "REACH THE TARGET UNDER THE TIME LIMIT";
                    break;
                case Mission.MissionType.Target:
                    objectiveDisplay.text = "DESTROY THE MARKED TARGETS";
                    break;
                case Mission.MissionType.Tutorial:
                    objectiveDisplay.text = "COMPLETE THE TRAINING EXERCISE";
                    break;
                case Mission.MissionType.Survival:
                    objectiveDisplay.text = "SURVIVE THE CLOCK";
                    break;
                default:
                    objectiveDisplay.text = string.Empty;
                    break;
            }
        }
        else
        {
            if (MissionManager.Instance.IsBonusMission())
            {
                // bonusScores is indexed by the current bonus tier, the same lookup ScorePoints
                // uses for completion.
                objectiveDisplay.text = "BONUS: CAUSE $" + mission.bonusScores[MissionManager.Instance.bonusMissionTier].ToString("N0") + " IN DAMAGE";
            }
            else
            {
                objectiveDisplay.text = string.Empty;
            }
        }
    }

    /// <summary>
    /// Acts only on a real state change: pausing while paused or resuming while running does
    /// nothing.
    /// </summary>
    public void PauseGame(bool pause)
    {
        if (!paused && pause)
        {
            AudioManager.Instance.MuteGameSFX(true);
            paused = true;
            pausedTimeScale = Time.timeScale;
            Time.timeScale = 0;
            pauseMenuRoot.SetActive(true);
        }
        else if (paused && !pause)
        {
            // Game SFX stay muted if the scale being restored is 0.
            AudioManager.Instance.MuteGameSFX(pausedTimeScale == 0);
            paused = false;
            Time.timeScale = pausedTimeScale;
            pauseMenuRoot.SetActive(false);
        }
    }

    /// <summary>
    /// Pauses first (timeScale 0), then hides the pause menu that PauseGame opened. It hides the
    /// game-over screen or the HUD depending on whether the game has ended.
    /// </summary>
    public void StartPhotoMode()
    {
        PauseGame(true);
        pauseMenuRoot.SetActive(false);
        if (gameover)
        {
            gameOverScreen.gameObject.SetActive(false);
        }
        else
        {
            HUD.SetActive(false);
        }
        damageDisplay.gameObject.SetActive(false);
        PhotoCamera.Instance.EnterPhotoMode();
        photoModeUI.SetActive(true);
        photoModeUI.GetComponent<CanvasGroup>().alpha = 1f;
    }

    /// <summary>
    /// Reverses StartPhotoMode. Unpausing restores the time scale captured when photo mode began.
    /// </summary>
    public void ExitPhotoMode()
    {
        PauseGame(false);
        if (gameover)
        {
            gameOverScreen.gameObject.SetActive(true);
        }
        else
        {
            HUD.SetActive(true);
        }
        damageDisplay.gameObject.SetActive(true);
        PhotoCamera.Instance.ExitPhotoMode();
        photoModeUI.SetActive(false);
    }

    // Update is called once per frame
    void Update() {
        // While a tutorial is up, nothing here runs: no clocks, waves, photo mode input or score
        // tally.
        if (TutorialManager.Instance.tutorialActive)
        {
            // break out of update during tutorials
            return;
        }

        if (!gameover && missionStarted)
        {
            // Toggle the pause menu
            if (PlayerManager.Instance.PlayerOne().GetButtonDown("UIPause") &&
                !PhotoCamera.Instance.photoModeActive)
            {
                // Ignored during photo mode, so the pause button cannot unpause photo mode's
                // frozen time.
                PauseGame(!paused);
            }
            
            // Enter photo mode
            if (!paused &&
                PlayerManager.Instance.PlayerOne().GetButtonDown("Game_PhotoMode"))
            {
                StartPhotoMode();
            }

            if (missionStarted && mission.missionType == Mission.MissionType.Speed)
            {
                if (!missionPreviouslyCompleted && !missionSuccess)
                {
                    // Uses scaled time, so the clock stops while paused.
                    missionTimer -= Time.deltaTime;
                    if (missionTimer <= 0)
                    {
                        // GameOver sets gameover before its first yield when the delay is 0, so
                        // the outer check stops this from repeating on later frames.
                        StartCoroutine(GameOver(0, "TIME UP"));
                    }
                    // Keeps the value non-negative so the display stops at 0:00.
                    missionTimer = Mathf.Clamp(missionTimer, 0f, missionTimer);
                    UpdateTimerDisplay();
                }
            }
            else if (mission.missionType == Mission.MissionType.Survival)
            {
                if (!missionPreviouslyCompleted && !missionSuccess)
                {
                    missionTimer -= Time.deltaTime;
                    if (missionTimer <= 0)
                    {
                        // In Survival, running out the clock is success, not failure.
                        MissionComplete();
                    }
                    missionTimer = Mathf.Clamp(missionTimer, 0f, missionTimer);
                    UpdateTimerDisplay();

                    // The countdown starts when any living monster's torso is within 100 units
                    // above the collider named "Terrain00" on groundMask. It is cancelled only
                    // when no living monster is above it.
                    bool outOfBounds = true;
                    for (int i = 0; i < activePlayerControllers.Length; i++)
                    {
                        // Dead monsters are ignored
                        RaycastHit hit;
                        if (activePlayerControllers[i].IsAlive && Physics.Raycast(activePlayerControllers[i].torso.position, Vector3.down, out hit, 100f, groundMask) && hit.collider.gameObject.name == "Terrain00")
                        {
                            if (oobCount == null)
                            {
                                oobCount = StartCoroutine(OutOfBoundsCountdown());
                                NotificationManager.Instance.NewBasicNotification("RETURN TO THE ZONE!", NotificationManager.NotificationType.Warning);
                            }
                            outOfBounds = false;
                        }
                    }

                    // If no monsters are on the tile, stop the countdown
                    if (outOfBounds && oobCount != null)
                    {
                        terrainEditor.GetComponentInChildren<Renderer>().material.color = Color.white;
                        StopCoroutine(oobCount);
                        oobCount = null;
                        objectiveDisplay.text = "SURVIVE THE CLOCK";
                    }
                }
            }

            // Check enemy wave timer
            ManageEnemyWaves();

            // Experience goes to MonsterManager's active monster, and only playerHUDs[0] shows it.
            MonsterData md = MonsterManager.Instance.activeMonster.GetComponent<MonsterData>();

            // Add to the player's exp gauge
            if (mission.missionType != Mission.MissionType.Tutorial && mission.missionType != Mission.MissionType.Custom)
            {
                // The value returned by AddExperiencePoints is used directly as the fill amount.
                playerHUDs[0].expFill.fillAmount = md.AddExperiencePoints(Time.deltaTime);
                playerHUDs[0].expLabel.text = "RESEARCH LEVEL " + md.currentLevel;
            }
        }

        // Do photo mode stuff
        if (PhotoCamera.Instance.photoModeActive)
        {
            if (PlayerManager.Instance.PlayerOne().GetButtonDown("UICancel"))
            {
                ExitPhotoMode();
            }
            else if (PlayerManager.Instance.PlayerOne().GetButtonDown("UI_RightToggle"))
            {
                photoModeUI.SetActive(!photoModeUI.activeSelf);
            }
        }

        // Runs outside the gameover check, so the score display still catches up after the game
        // ends. TallyScoreDisplay zeroes activeFreshScore at once, so one tally starts per batch.
        freshScoreTimer -= Time.deltaTime;
        if (freshScoreTimer < 0 && activeFreshScore > 0)
        {
            StartCoroutine(TallyScoreDisplay());
        }
    }

    /// <summary>
    /// Counts five seconds of scaled time, showing the seconds rounded up (4.2 shows "5"). It ends
    /// early if the mission succeeds and otherwise ends the game with "ZONE ABANDONED".
    /// </summary>
    IEnumerator OutOfBoundsCountdown()
    {
        float timer = 5f;
        terrainEditor.GetComponentInChildren<Renderer>().material.color = Color.red;
        while (timer > 0 && !missionSuccess)
        {
            objectiveDisplay.text = "RETURN TO THE ZONE IN " + Mathf.CeilToInt(timer).ToString();
            timer -= Time.deltaTime;
            yield return null;
        }
        terrainEditor.GetComponentInChildren<Renderer>().material.color = Color.white;
        if (!missionSuccess)
        {
            StartCoroutine(GameOver(0f, "ZONE ABANDONED"));
        }
        objectiveDisplay.text = "SURVIVE THE CLOCK";
    }

    /// <summary>
    /// Changes only the canvas alpha, so the HUD stays active and keeps updating while hidden.
    /// </summary>
    public void ToggleHUDVisibility(bool visible)
    {
        hudVisible = visible;
        HUD.GetComponent<CanvasGroup>().alpha = hudVisible ? 1f : 0f;
    }

    public bool IsMissionStarted()
    {
        return missionStarted;
    }

    /// <summary>
    /// Called once per monster death. Only the call that brings the count to 0 ends the mission,
    /// with the outcome depending on missionSuccess.
    /// </summary>
    public void PlayerExpired()
    {
        activePlayers--;
        if (activePlayers == 0 && !gameover)
        {
            StatsManager.Instance.UpdateStat(StatsManager.Stat.MonstersExpired, 1);
            if (!missionSuccess)
            {
                // The five-second delay matches the music fade.
                MusicManager.Instance.FadeOutMusic(5f);
                StartCoroutine(GameOver(5f, "TITAN EXPIRED"));
                damageDisplay.Play("DamageDeath");
            }
            else
            {
                // Mission complete!
                Time.timeScale = 0f;
                // -80 dB mutes the GameSFX mixer group. OnDisable sets it back to 0.
                AudioManager.Instance.sfxGameGroup.audioMixer.SetFloat("GameSFX", -80f);
                StartCoroutine(GameOver(0f, "MISSION COMPLETE"));
            }
        }
    }

    public void ManualGameOver()
    {
        // Called by the pause menu
        StartCoroutine(GameOver(0f, "MISSION CANCELLED"));
    }

    /// <summary>
    /// Runs once per mission. It zeroes every player's energy, records a played mission, hides the
    /// HUD, waits, then shows the result screen.
    /// </summary>
    IEnumerator GameOver(float delayTime = 0f, string result = "TITAN EXPIRED")
    {
        if (!gameover)
        {
            for (int i = 0; i < activePlayerControllers.Length; i++)
            {
                activePlayerControllers[i].OverrideSetEnergy(0);
            }
            MonsterManager.Instance.activeMonster.GetComponent<MonsterData>().IncrementGameplayStat(MonsterData.GameplayStat.TotalMissionsPlayed, 1);
            Debug.Log("Game Over");
            gameover = true;
            HUD.SetActive(false);
            
            while (delayTime > 0)
            {
                // Unscaled time, so the delay still elapses when time is frozen. The yield comes
                // before the input check, so confirm can only skip the delay from the next frame
                // on.
                delayTime -= Time.unscaledDeltaTime;
                yield return null;
                if (PlayerManager.Instance.PlayerOne().GetButtonDown("UIEnter") ||
                    PlayerManager.Instance.PlayerOne().GetButtonDown("MouseClick"))
                {
                    delayTime = 0f;
                }
            }

            AudioManager.Instance.PlayOneoffSound(gameOverSFX, 1f, 1f);
            gameOverScreen.SetGameOver(result, missionSuccess);
        }
    }

    public void ReturnToLab()
    {
        // Downtime is reduced before the lab scene loads.
        SaveManager.Instance.DecreaseDowntime();
        SceneLoadManager.Instance.LoadScene(SceneLoadManager.SceneType.Lab);
    }

    public void ReplayLevel()
    {
        // The game-over path may have frozen time, so the scale is reset before reloading.
        // Clearing the bonus makes the replay a normal run.
        Time.timeScale = 1f;
        MissionManager.Instance.ClearBonusMission();
        SceneLoadManager.Instance.LoadScene(SceneLoadManager.SceneType.Mission);
    }

    /// <summary>
    /// Runs on every gameplay frame for all mission types. For example, 10 s into a 20 s interval
    /// the fill is 0.5. The timer resets to 0, so any overshoot is dropped.
    /// </summary>
    private void ManageEnemyWaves()
    {
        enemyWaveTimer += Time.deltaTime;
        enemyWaveFill.fillAmount = enemyWaveTimer / waveIntervals;
        if (enemyWaveTimer >= waveIntervals)
        {
            enemyWaveTimer = 0;
            StartCoroutine(EscalateMission());
        }
    }

    /// <summary>
    /// Escalation n uses entry n-1 while it exists. Past the list, levels below 9 repeat the last
    /// entry, and from level 9 on a random cleanup wave is used. With three entries: waves 1–3 use
    /// entries 0–2, waves 4–8 reuse entry 2, and wave 9 onward are cleanup waves.
    /// </summary>
    IEnumerator EscalateMission()
    {
        // Do nothing on escalate missions with no escalations
        if (mission.escalations.Length == 0)
        {
            yield break;
        }

        // Spawn a wave of enemies facing the player on an offscreen road
        currentEscalationLevel++;

        Mission.Escalation escalation = null;
        if (currentEscalationLevel - 1 < mission.escalations.Length)
        {
            escalation = mission.escalations[currentEscalationLevel - 1];
        }
        else
        {
            if (currentEscalationLevel < 9)
            {
                escalation = mission.escalations[mission.escalations.Length - 1];
            }
            else
            {
                escalation = new Mission.Escalation();
                escalation.enemyWave = MissionManager.Instance.cleanupWaves[Random.Range(0, MissionManager.Instance.cleanupWaves.Length)];
            }
        }
        AudioManager.Instance.PlayOneoffSound(escalation.enemyWave.introSound, 0.5f, 1f);

        // Find the camera direction
        Vector3 camDir = GameplayCamera.Instance.GetCamera().transform.forward;
        // Flattened so enemies face horizontally along the camera's view.
        camDir.y = 0;

        // Identify offscreen roads
        Vector3 spawnPosition = Vector3.zero;
        RoadSection spawnRoad = null;
        float closestDistance = Mathf.Infinity;
        // Distance is measured from the first found player's hips only.
        Vector3 monsterPos = activePlayerControllers[0].hips.transform.position;
        for (int i = 0; i < roads.Length; i++)
        {
            // Tunnels can't be spawned in
            if (roads[i].tunnel) continue;

            Vector3 viewportPos = GameplayCamera.Instance.GetCamera().WorldToViewportPoint(roads[i].transform.position);
            // A road counts as onscreen if it lies in front of the camera and within 0.1 viewport
            // units of the screen edges. Roads behind the camera count as offscreen.
            if (viewportPos.z >= 0 && viewportPos.x <= 1.1f && viewportPos.x >= -0.1f && viewportPos.y <= 1.1f && viewportPos.y >= -0.1f)
            {
                // Chosen road is onscreen, ignore it
                continue;
            }
            else
            {
                // Road is offscreen! Is it the closest to the monster?
                float diff = Vector3.Distance(monsterPos, roads[i].transform.position);
                
                // Make sure the spawn isn't in the radius of the target
                if (diff < closestDistance && diff > 10f)
                {
                    spawnPosition = roads[i].transform.position;
                    spawnRoad = roads[i];
                    closestDistance = diff;
                }
            }
        }

        // If no road could be found, spawn it on a random road
        if (spawnRoad == null)
        {
            Debug.Log("No road was found offscreen, spawning on a random road...");
            if (roads.Length > 0)
            {
                spawnRoad = roads[Random.Range(0, roads.Length)];
                spawnPosition = spawnRoad.transform.position;
            }
            else
            {
                // If there are NO roads, spawn them near the camera
                Transform cam = GameplayCamera.Instance.GetCamera().transform;
                // With no roads at all, the spawn point is 5 units behind the camera at height 5.
                spawnPosition = new Vector3(cam.position.x, 5f, cam.position.z) - (cam.forward * 5f);
            }
        }
        
        // Spawn the enemies
        for (int i = 0; i < escalation.enemyWave.enemies.Length; i++)
        {
            Vector3 thisSpawnPos = spawnPosition;
            // Randomize their position a bit to avoid stacking
            Vector3 randomRadius = Random.insideUnitSphere * 1f;
            // Overwriting y leaves only horizontal jitter of up to 1 unit. The ray starts 10 units
            // above it; on a miss the enemy spawns at the unjittered point.
            randomRadius.y = 10;
            RaycastHit hit;
            if (Physics.Raycast(thisSpawnPos + randomRadius, Vector3.down, out hit, 200))
            {
                thisSpawnPos = hit.point;
            }
            
            GameObject newEnemy = Instantiate(escalation.enemyWave.enemies[i]);
            newEnemy.transform.position = thisSpawnPos;
            newEnemy.transform.forward = camDir;
            
            // Set the enemy target to a random node on the spawnpoint road
            EnemyVehicle ev = newEnemy.GetComponent<EnemyVehicle>();
            if (ev != null && spawnRoad != null)
            {
                ev.target = spawnRoad.GetRandomNode().transform;
                // Facing the target node replaces the camera-based facing set just above.
                newEnemy.transform.forward = ev.target.position - newEnemy.transform.position;
            }

            // Wait a second before spawning more
            yield return new WaitForSeconds(1f);
        }
    }

    public PlayerController[] GetActivePlayers()
    {
        return activePlayerControllers;
    }

    /// <summary>
    /// Ignored before the intro ends and after game over. Points count toward both the score and
    /// the mission's earned funding.
    /// </summary>
    public void ScorePoints(int points)
    {
        if (gameover || !missionStarted)
        {
            return;
        }

        currentScore += points;
        MissionManager.Instance.fundingEarnedThisMission += points;

        UpdateScoreDisplay(points);

        // The Damage goal is checked only on a first completion attempt; otherwise the bonus
        // tier's goal applies during bonus missions. MissionComplete ignores repeats.
        if (mission.missionType == Mission.MissionType.Damage && !missionPreviouslyCompleted)
        {
            if (currentScore >= mission.targetScore)
            {
                MissionComplete();
            }
        }
        else if (MissionManager.Instance.IsBonusMission() && currentScore >= mission.bonusScores[MissionManager.Instance.bonusMissionTier])
        {
            MissionComplete();
        }

        // See if mastery score has been achieved
        if (!masteryAchieved && currentScore >= mission.masteryScore)
        {
            masteryAchieved = true;
            TMP_Text[] allTexts = missionSuccessText.GetComponentsInChildren<TMP_Text>();
            for (int i = 0; i < allTexts.Length; i++)
            {
                allTexts[i].text = "MASTERY ACHIEVED";
            }
            missionSuccessText.Play("Pulse");
            AudioManager.Instance.PlayOneoffSound(missionSuccessSFX, 1f, 1f);
        }
    }

    private void UpdateScoreDisplay(int newPoints)
    {
        if (MissionManager.Instance.IsBonusMission())
        {
            // Progress is the score over the goal. For example, 25,000 of 100,000 gives a fill of
            // 0.25.
            progressFill.fillAmount = (float)currentScore / mission.bonusScores[MissionManager.Instance.bonusMissionTier];
        }
        else
        {
            progressFill.fillAmount = (float)currentScore / mission.targetScore;
        }

        activeFreshScore += newPoints;
        // Every score restarts the one-second window, so rapid hits merge into one "+$" amount.
        freshScoreTimer = freshScoreDuration;
        freshScoreDisplay.text = "+$" + activeFreshScore.ToString("N0");
        freshScoreDisplay.GetComponent<Animator>().Play("FreshScorePulse");

        // Update token rewards
        if (mission.missionType != Mission.MissionType.Tutorial && mission.missionType != Mission.MissionType.Custom)
        {
            // Integer division. With a tokenRatio of 1000 and a score of 2,500, 2 tokens are shown
            // and the bar fills to 0.5.
            int earnedTokens = currentScore / mission.tokenRatio;
            tokenRewardDisplay.text = earnedTokens.ToString();

            tokenProgressFill.fillAmount = (float)(currentScore % mission.tokenRatio) / mission.tokenRatio;
        }
    }

    /// <summary>
    /// Clears the fresh amount and eases the shown score toward a snapshot of currentScore over one
    /// unscaled second. Lerp clamps t at 1, so the last step lands exactly on the snapshot.
    /// </summary>
    private IEnumerator TallyScoreDisplay()
    {
        activeFreshScore = 0;
        freshScoreDisplay.text = string.Empty;
        int currentScoreAmount = currentScore;

        float timer = 0;
        while (timer < 1)
        {
            timer += Time.unscaledDeltaTime / freshScoreDuration;
            currentScoreDisplayAmount = (int)Mathf.Lerp(currentScoreDisplayAmount, currentScoreAmount, timer);
            scoreDisplay.text = "$" + currentScoreDisplayAmount.ToString("N0");
            yield return null;
        }
    }

    /// <summary>
    /// Takes effect once. Tutorial missions freeze and end at once; other missions only announce
    /// success, and play continues until the monsters die or the player cancels.
    /// </summary>
    public void MissionComplete()
    {
        if (!gameover && !missionSuccess)
        {
            missionSuccess = true;
            missionTimerDisplay.gameObject.SetActive(false);
            if (mission.missionType == Mission.MissionType.Tutorial)
            {
                Time.timeScale = 0f;
                AudioManager.Instance.sfxGameGroup.audioMixer.SetFloat("GameSFX", -80f);
                StartCoroutine(GameOver(0f, "TUTORIAL COMPLETE"));
            }
            else
            {
                AudioManager.Instance.PlayOneoffSound(missionSuccessSFX, 1f, 1f);
                missionSuccessText.Play("Pulse");
                NotificationManager.Instance.NewBasicNotification("MISSION SUCCESS! KEEP GOING!", NotificationManager.NotificationType.Success);
            }
        }
    }

    public int GetScore()
    {
        return currentScore;
    }

    public void DisplayDamage(MonsterData.HazardType hType)
    {
        // Hit feedback is skipped while the camera's manual override is on.
        if (!GameplayCamera.Instance.manualOverride)
        {
            damageDisplay.Play("DamageHit", 0, 0f);
            IndicateHazard(hType);
        }
    }

    /// <summary>
    /// Restores the time scale and SFX volume so scenes loaded after this one are not left frozen
    /// or muted.
    /// </summary>
    void OnDisable()
    {
        Time.timeScale = 1f;
        AudioManager.Instance.sfxGameGroup.audioMixer.SetFloat("GameSFX", 0f);
    }

    public void SetBigText(string newText)
    {
        TMP_Text[] bigTexts = bigText.GetComponentsInChildren<TMP_Text>();
        for (int i = 0; i < bigTexts.Length; i++)
        {
            bigTexts[i].text = newText;
        }
    }

    private void UpdateTimerDisplay()
    {
        // Format about how you'd expect
        string timer = string.Empty;

        // Whole minutes, then seconds padded to two digits. For example, 125.7 shows "2:05".
        timer += Mathf.FloorToInt(missionTimer / 60).ToString("N0");

        timer += ":";
        timer += Mathf.FloorToInt(missionTimer % 60).ToString("00");

        missionTimerDisplay.text = timer;
    }

    public PlayerHUD GetPlayerHUD(int playerIndex)
    {
        // Activates the HUD as a side effect of looking it up.
        playerHUDs[playerIndex].gameObject.SetActive(true);
        return playerHUDs[playerIndex];
    }

    public void IndicateHazard(MonsterData.HazardType hType)
    {
        // The hazard type's enum value indexes hazardIcons, so the array order must follow the
        // enum order. The glow restarts from time 0 on each hit.
        hazardIndicator.GetComponent<Image>().sprite = hazardIcons[(int)hType];
        hazardIndicator.Play("HazardGlow", 0, 0f);
    }
}
