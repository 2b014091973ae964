// The start: it plays Unity's part and no more. It builds what the game's scenes hold, runs frames
// and passes on what the player types, then prints what the screen shows.
// Arguments: the MissionID to play, and for Custom the level file. Then, a line at a time:
// "wait S" runs S seconds of frames; an action name presses it for a frame; a public method of
// GameplayManager with its arguments calls it (objects by name).
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Program
{
    // Seconds a frame lasts
    public const float frameLength = 0.05f;

    /// <summary>
    /// Root of the persistent objects; Start destroys the previous root before building a new one,
    /// so calling Start again replaces the managers rather than doubling them.
    /// </summary>
    private static GameObject managers;
    /// <summary>
    /// Inactive parent for template objects, so anything placed under it does not run its Update
    /// (the Tank's EnemyVehicle stays still), and Screen's FindObjectsOfType skips it.
    /// </summary>
    private static GameObject prefabs;

    /// <summary>
    /// Start must run before the first Screen, because Screen reads the objects Start and
    /// BuildScene create.
    /// </summary>
    public static void Main(string[] args)
    {
        Start(args);
        Console.Write(Screen());
        string line;
        // ReadLine returns null at the end of input, which ends the loop and the program.
        while ((line = Console.ReadLine()) != null)
        {
            Console.Write(Run(line));
        }
    }

    // Builds a fresh world: the persistent managers, then the Mission scene
    public static void Start(string[] args)
    {
        // The first call finds no root; later calls discard the old one.
        if (managers != null)
        {
            Object.Destroy(managers);
        }
        managers = new GameObject("Managers");
        // Keeps the root, and so the managers and the loading screen under it, alive across the
        // LoadScene at the end of Start and any later scene change.
        Object.DontDestroyOnLoad(managers);
        prefabs = Child("Prefabs", managers.transform);
        // Set inactive before any template is added, so none of them ever runs as a live object.
        prefabs.SetActive(false);
        GameObject tank = Child("Tank", prefabs.transform);
        tank.AddComponent<EnemyVehicle>();
        GameObject soldier = Child("Soldier", prefabs.transform);
        // A bare object that only fills masteryUpgradeReward for the missions that have a reward.
        GameObject upgrade = Child("Upgrade", prefabs.transform);

        MissionManager missionManager = managers.AddComponent<MissionManager>();
        // The first argument must name a MissionID exactly, as Enum.Parse matches case by default;
        // with no argument, args[0] throws.
        missionManager.currentMissionID = Enum.Parse<Mission.MissionID>(args[0]);
        // Null when there is no second argument; any further arguments are ignored.
        missionManager.customMissionPath = args.Length > 1 ? args[1] : null;
        // The same wave objects are shared by several missions below; assault lists the Tank
        // template twice, so it holds two tanks and one soldier.
        EnemyWave patrol = Wave("PatrolSiren", tank, soldier);
        EnemyWave assault = Wave("AssaultSiren", tank, tank, soldier);
        missionManager.cleanupWaves = new EnemyWave[] { Wave("CleanupSiren", tank) };
        // GetCurrentMission finds a mission by its missionID, so order here matters only for the
        // indexes used just below.
        missionManager.missions = new Mission[]
        {
            NewMission(Mission.MissionID.Downtown, Mission.MissionType.Damage, 10000, upgrade, patrol, assault),
            NewMission(Mission.MissionID.Highway, Mission.MissionType.Speed, 90, upgrade, patrol),
            NewMission(Mission.MissionID.Harbor, Mission.MissionType.Target, 0, upgrade, patrol, assault),
            NewMission(Mission.MissionID.Training, Mission.MissionType.Tutorial, 0, null),
            NewMission(Mission.MissionID.Arena, Mission.MissionType.Survival, 60, upgrade, patrol),
            NewMission(Mission.MissionID.Custom, Mission.MissionType.Custom, 0, null),
        };
        // Index 0 is Downtown and index 3 is Training in the array above, so reordering the array
        // moves these tutorials to other missions.
        missionManager.missions[0].missionStartTutorial = NewTutorial(TutorialManager.TutorialType.Destruction, "CAUSE DAMAGE TO EARN FUNDING");
        missionManager.missions[3].missionStartTutorial = NewTutorial(TutorialManager.TutorialType.Training, "WELCOME TO TRAINING");

        managers.AddComponent<SaveManager>();
        managers.AddComponent<StatsManager>();
        managers.AddComponent<PlayerManager>();
        managers.AddComponent<MonsterManager>();
        managers.AddComponent<SceneLoadManager>();
        AudioManager audioManager = managers.AddComponent<AudioManager>();
        // A fresh mixer gives MuteGameSFX something to set its GameSFX parameter on.
        audioManager.sfxGameGroup = new AudioMixerGroup { audioMixer = new AudioMixer() };
        audioManager.oneoffSource = managers.AddComponent<AudioSource>();
        MusicManager musicManager = managers.AddComponent<MusicManager>();
        // Music gets its own AudioSource, separate from oneoffSource, so the pitch set by
        // PlayOneoffSound does not carry over to music.
        musicManager.musicSource = managers.AddComponent<AudioSource>();
        musicManager.musicClips = new AudioClip[] { Clip("Rampage"), Clip("Stomp") };
        // The loading text lives under the persistent root and carries the SceneLoader, so Disable
        // hides the text and its prompt child together.
        SceneLoader sceneLoader = Text("loadingScreen", "LOADING", managers.transform).gameObject.AddComponent<SceneLoader>();
        sceneLoader.continuePrompt = Text("continuePrompt", "PRESS ENTER TO CONTINUE", sceneLoader.transform).gameObject;
        // Hidden until ShowContinuePrompt turns it on.
        sceneLoader.continuePrompt.SetActive(false);

        // Removing the handler first keeps a repeated Start from registering BuildScene twice and
        // building the Mission scene twice per load; removing a handler that is not attached does
        // nothing.
        SceneManager.sceneLoaded -= BuildScene;
        SceneManager.sceneLoaded += BuildScene;
        // Loading the Mission scene raises sceneLoaded, which runs BuildScene to fill it.
        SceneManager.LoadScene("Mission");
    }

    // Builds what the Mission scene holds; the Lab holds nothing that this start plays
    private static void BuildScene(Scene scene, LoadSceneMode mode)
    {
        // Every scene other than Mission is left empty, while the persistent managers carry on.
        if (scene.name != "Mission")
        {
            return;
        }

        GameObject gameplayCamera = new GameObject("GameplayCamera");
        gameplayCamera.AddComponent<Camera>();
        gameplayCamera.AddComponent<GameplayCamera>();
        GameObject photoCamera = new GameObject("PhotoCamera");
        // The photo camera starts switched off; EnterPhotoMode turns it on and switches the
        // gameplay camera off.
        photoCamera.AddComponent<Camera>().enabled = false;
        photoCamera.AddComponent<PhotoCamera>();
        new GameObject("FootPrinter").AddComponent<FootPrinter>();
        TutorialManager tutorialManager = new GameObject("TutorialManager").AddComponent<TutorialManager>();
        // With a null parent the panel sits at the scene root, so it belongs to the Mission scene
        // rather than to the persistent managers.
        tutorialManager.tutorialPanel = Text("tutorialPanel", "", null);
        tutorialManager.tutorialPanel.gameObject.SetActive(false);
        new GameObject("NotificationManager").AddComponent<NotificationManager>().notificationText = Text("notification", "", null);

        GameObject monster = new GameObject("Monster");
        PlayerController controller = monster.AddComponent<PlayerController>();
        controller.hips = Child("Hips", monster.transform);
        // The hips sit 3 units and the torso 5 units above the monster's origin.
        controller.hips.transform.localPosition = new Vector3(0f, 3f, 0f);
        controller.torso = Child("Torso", monster.transform).transform;
        controller.torso.localPosition = new Vector3(0f, 5f, 0f);
        monster.AddComponent<Mutator>().growthSound = Clip("Growth");
        monster.AddComponent<MonsterData>();
        // The persistent MonsterManager is pointed at the new monster on each Mission load;
        // GameplayCamera.SnapToTarget reads this field.
        MonsterManager.Instance.activeMonster = monster;

        GameplayManager gameplayManager = new GameObject("GameplayManager").AddComponent<GameplayManager>();
        GameObject hud = new GameObject("HUD");
        hud.AddComponent<CanvasGroup>();
        gameplayManager.HUD = hud;
        gameplayManager.scoreDisplay = Text("scoreDisplay", "$0", hud.transform);
        gameplayManager.freshScoreDisplay = Text("freshScoreDisplay", "", hud.transform);
        gameplayManager.freshScoreDisplay.gameObject.AddComponent<Animator>();
        gameplayManager.objectiveDisplay = Text("objectiveDisplay", "", hud.transform);
        gameplayManager.missionTimerDisplay = Text("missionTimerDisplay", "", hud.transform);
        // The timer display starts hidden, so Screen does not print it until it is activated.
        gameplayManager.missionTimerDisplay.gameObject.SetActive(false);
        gameplayManager.bigText = Text("bigText", "", hud.transform).gameObject;
        gameplayManager.tokenRewardDisplay = Text("tokenRewardDisplay", "0", hud.transform);
        gameplayManager.tokenRatioDisplay = Text("tokenRatioDisplay", "", hud.transform);
        gameplayManager.tokenProgressFill = Fill("tokenProgressFill", hud.transform);
        gameplayManager.progressFill = Fill("progressFill", Child("progressBar", hud.transform).transform);
        // This hides the progressBar parent, which hides the fill with it.
        gameplayManager.progressFill.transform.parent.gameObject.SetActive(false);
        gameplayManager.enemyWaveFill = Fill("enemyWaveFill", Child("waveBar", hud.transform).transform);
        PlayerHUD playerHUD = Child("playerHUD", hud.transform).AddComponent<PlayerHUD>();
        playerHUD.expFill = Fill("expFill", playerHUD.transform);
        playerHUD.expLabel = Text("expLabel", "", playerHUD.transform);
        // There is one player, so the array holds a single HUD.
        gameplayManager.playerHUDs = new PlayerHUD[] { playerHUD };
        GameObject hazardIndicator = Child("hazardIndicator", hud.transform);
        hazardIndicator.AddComponent<Image>();
        gameplayManager.hazardIndicator = hazardIndicator.AddComponent<Animator>();
        // One sprite per HazardType name, in declaration order, so the array index matches the
        // enum value: 0 is FireIcon, 1 ElectricityIcon, 2 RadiationIcon.
        gameplayManager.hazardIcons = Enum.GetNames<MonsterData.HazardType>().Select(n => new Sprite { name = n + "Icon" }).ToArray();
        GameObject missionSuccessText = Child("missionSuccessText", hud.transform);
        Text("successText", "MISSION SUCCESS", missionSuccessText.transform);
        // The Animator sits on the parent, while the visible MISSION SUCCESS text is its child.
        gameplayManager.missionSuccessText = missionSuccessText.AddComponent<Animator>();
        gameplayManager.damageDisplay = new GameObject("damageDisplay").AddComponent<Animator>();

        gameplayManager.pauseMenuRoot = Text("pauseMenu", "PAUSED", null).gameObject;
        gameplayManager.pauseMenuRoot.SetActive(false);
        gameplayManager.gameOverScreen = Text("gameOverScreen", "GAME OVER", null).gameObject.AddComponent<GameOverScreen>();
        gameplayManager.gameOverScreen.resultText = Text("result", "", gameplayManager.gameOverScreen.transform);
        // The screen is built and then hidden; SetGameOver activates it again.
        gameplayManager.gameOverScreen.gameObject.SetActive(false);
        gameplayManager.photoModeUI = Text("photoModeUI", "PHOTO MODE", null).gameObject;
        gameplayManager.photoModeUI.AddComponent<CanvasGroup>();
        gameplayManager.photoModeUI.SetActive(false);
        gameplayManager.terrainEditor = new GameObject("TerrainEditor");
        // Built under the inactive prefabs object, so the compass marker stays a template and does
        // not print.
        gameplayManager.uiCompassPrefab = Text("compassMarker", "^", prefabs.transform).gameObject;
        gameplayManager.uiCompassPrefab.AddComponent<UICompass>();
        // A mask with one bit set at the Ground layer's index, the layer LevelLoader gives terrain
        // tiles; if Ground were layer 8, the mask would be 256.
        gameplayManager.groundMask = 1 << LayerMask.NameToLayer("Ground");
        gameplayManager.gameOverSFX = Clip("GameOver");
        gameplayManager.missionIntroSFX = Clip("MissionIntro");
        gameplayManager.missionSuccessSFX = Clip("MissionSuccess");
        gameplayManager.bonusMissionTutorial = NewTutorial(TutorialManager.TutorialType.BonusMissions, "BONUS MISSIONS PAY FOR MORE DAMAGE");
        gameplayManager.specialAbilitiesTutorial = NewTutorial(TutorialManager.TutorialType.SpecialAbilities, "USE YOUR SPECIAL ABILITY");
        gameplayManager.specialPowersTutorial = NewTutorial(TutorialManager.TutorialType.SpecialPowers, "USE YOUR SPECIAL POWER");
        gameplayManager.survivalTutorial = NewTutorial(TutorialManager.TutorialType.SurvivalMissions, "STAY IN THE ZONE UNTIL THE CLOCK RUNS OUT");
        gameplayManager.checkpointTutorial = NewTutorial(TutorialManager.TutorialType.CheckpointMissions, "REACH THE CHECKPOINTS IN TIME");
        gameplayManager.targetTutorial = NewTutorial(TutorialManager.TutorialType.TargetMissions, "DESTROY THE MARKED TARGETS");
    }

    // Runs one line of input and returns what the screen shows after it
    public static string Run(string line)
    {
        // Empty entries are dropped, so extra spaces are harmless and a blank line just reprints
        // the screen without running a frame.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
        {
            return Screen();
        }
        // GetMethod finds only a public method with this exact name; if the name is overloaded, it
        // throws AmbiguousMatchException.
        MethodInfo method = typeof(GameplayManager).GetMethod(words[0]);
        // "wait" is tested before the method lookup, so a GameplayManager method called wait could
        // never be invoked from here.
        if (words[0] == "wait")
        {
            // The invariant culture means the seconds must use a dot, as in "wait 1.5".
            float seconds = float.Parse(words[1], CultureInfo.InvariantCulture);
            // Runs about seconds divided by 0.05 frames: "wait 1" gives 20 frames, though float
            // rounding in t can add one more. Zero or negative seconds run no frames.
            for (float t = 0; t < seconds; t += frameLength)
            {
                Time.RunFrame(frameLength);
            }
        }
        else if (method != null)
        {
            // Each parameter takes the word in the matching position after the method name; too
            // few words throw, and extra words are ignored.
            object[] arguments = method.GetParameters().Select((p, i) => Argument(p.ParameterType, words[i + 1])).ToArray();
            method.Invoke(GameplayManager.Instance, arguments);
        }
        else
        {
            // Any other word is pressed as an action for player 0, and then one frame runs so
            // Update code can see it (TutorialManager waits for "UIEnter" this way).
            ReInput.players.GetPlayer(0).Press(words[0]);
            Time.RunFrame(frameLength);
        }
        return Screen();
    }

    // Each active text and fill, the animations played, and the scene loaded
    public static string Screen()
    {
        StringBuilder screen = new StringBuilder();
        // FindObjectsOfType returns only active objects, so hidden panels and templates are left
        // out.
        foreach (TMP_Text text in Object.FindObjectsOfType<TMP_Text>())
        {
            screen.AppendLine(text.gameObject.name + ": " + text.text);
        }
        foreach (Image image in Object.FindObjectsOfType<Image>())
        {
            // The fill prints with two decimals (0.5 becomes "0.50"), followed by the sprite's
            // name, which is blank when there is no sprite.
            screen.AppendLine(image.gameObject.name + ": " + image.fillAmount.ToString("0.00", CultureInfo.InvariantCulture) + " " + image.sprite?.name);
        }
        // Only animators with something in playing are printed.
        foreach (Animator animator in Object.FindObjectsOfType<Animator>().Where(a => a.playing != null))
        {
            screen.AppendLine(animator.gameObject.name + " plays " + animator.playing);
        }
        return screen.AppendLine("scene: " + SceneManager.GetActiveScene().name).ToString();
    }

    private static object Argument(Type type, string word)
    {
        if (type.IsEnum)
        {
            // The word must match an enum member's name exactly.
            return Enum.Parse(type, word);
        }
        if (type == typeof(GameObject) || type == typeof(Transform))
        {
            // Takes the first active object with that name; First throws if no active object has
            // it.
            Transform found = Object.FindObjectsOfType<Transform>().First(t => t.gameObject.name == word);
            return type == typeof(Transform) ? found : found.gameObject;
        }
        // Every other type is converted with the invariant culture, so "2.5" becomes a float and
        // "true" a bool.
        return Convert.ChangeType(word, type, CultureInfo.InvariantCulture);
    }

    private static Mission NewMission(Mission.MissionID id, Mission.MissionType type, int targetScore, GameObject masteryUpgradeReward, params EnemyWave[] waves)
    {
        Mission mission = ScriptableObject.CreateInstance<Mission>();
        mission.missionID = id;
        mission.missionType = type;
        mission.targetScore = targetScore;
        // Every mission gets the same mastery score and two bonus tiers.
        mission.masteryScore = 20000;
        mission.bonusScores = new int[] { 15000, 30000 };
        // Only Tutorial and Custom missions earn no tokens
        mission.tokenRatio = type == Mission.MissionType.Tutorial || type == Mission.MissionType.Custom ? 0 : 1000;
        // One escalation per wave, in the order given; Training and Custom pass no waves and get
        // an empty array.
        mission.escalations = waves.Select(w => new Mission.Escalation { enemyWave = w }).ToArray();
        // The clip is named after the ID, so Downtown gets "DowntownTheme".
        mission.missionMusic = Clip(id + "Theme");
        mission.masteryUpgradeReward = masteryUpgradeReward;
        return mission;
    }

    private static EnemyWave Wave(string introSound, params GameObject[] enemies)
    {
        EnemyWave wave = ScriptableObject.CreateInstance<EnemyWave>();
        wave.introSound = Clip(introSound);
        // The array holds references to the templates, so listing the same template twice repeats
        // it.
        wave.enemies = enemies;
        return wave;
    }

    private static Tutorial NewTutorial(TutorialManager.TutorialType tType, string text)
    {
        Tutorial tutorial = ScriptableObject.CreateInstance<Tutorial>();
        tutorial.tType = tType;
        tutorial.text = text;
        return tutorial;
    }

    private static AudioClip Clip(string name)
    {
        return new AudioClip { name = name };
    }

    private static GameObject Child(string name, Transform parent)
    {
        GameObject child = new GameObject(name);
        // A null parent leaves the object at the scene root.
        child.transform.parent = parent;
        return child;
    }

    private static TMP_Text Text(string name, string text, Transform parent)
    {
        // The object's name is the label Screen prints before the text.
        TMP_Text display = Child(name, parent).AddComponent<TMP_Text>();
        display.text = text;
        return display;
    }

    private static Image Fill(string name, Transform parent)
    {
        Image fill = Child(name, parent).AddComponent<Image>();
        // Fills start empty, so Screen prints 0.00 until something sets them.
        fill.fillAmount = 0f;
        return fill;
    }
}
