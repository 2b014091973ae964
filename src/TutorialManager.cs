using TMPro;
using UnityEngine;

public class TutorialManager : MonoBehaviour
{
    // Singleton
    public static TutorialManager Instance;

    // The system tutorials, then one for each mission start tutorial
    public enum TutorialType { BonusMissions, SpecialAbilities, SpecialPowers, CheckpointMissions, TargetMissions, SurvivalMissions, Training, Destruction }

    public bool tutorialActive;
    public TMP_Text tutorialPanel;
    private Tutorial activeTutorial;

    private void Awake()
    {
        Instance = this;
    }

    public void DisplayGameplayTutorial(Tutorial tutorial)
    {
        activeTutorial = tutorial;
        tutorialPanel.text = tutorial.text;
        tutorialPanel.gameObject.SetActive(true);
        tutorialActive = true;
    }

    private void Update()
    {
        // UIEnter closes the tutorial, which the save then holds as completed
        if (tutorialActive && PlayerManager.Instance.PlayerOne().GetButtonDown("UIEnter"))
        {
            tutorialPanel.gameObject.SetActive(false);
            SaveManager.Instance.completedTutorials.Add(activeTutorial.tType);
            tutorialActive = false;
        }
    }
}
