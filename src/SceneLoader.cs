/*
 * Controls the loading screen through Instance. ResetForLoad shows it with the prompt hidden, and
 * ShowContinuePrompt reveals the prompt. Disable hides the screen, which also hides the prompt
 * object that BuildScene makes its child.
 */
using UnityEngine;

// The loading screen
public class SceneLoader : MonoBehaviour
{
    // Singleton
    public static SceneLoader Instance;

    public GameObject continuePrompt;

    private void Awake()
    {
        Instance = this;
    }

    public void ResetForLoad()
    {
        gameObject.SetActive(true);
        continuePrompt.SetActive(false);
    }

    public void ShowContinuePrompt()
    {
        continuePrompt.SetActive(true);
    }

    public void Disable()
    {
        gameObject.SetActive(false);
    }
}
