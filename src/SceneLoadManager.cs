/*
 * Loads a scene by the enum member's name, so Lab and Mission must match scene names exactly;
 * Program's BuildScene fills only Mission.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneLoadManager : MonoBehaviour
{
    // Singleton
    public static SceneLoadManager Instance;

    public enum SceneType { Lab, Mission }

    private void Awake()
    {
        Instance = this;
    }

    public void LoadScene(SceneType sceneType)
    {
        SceneManager.LoadScene(sceneType.ToString());
    }
}
