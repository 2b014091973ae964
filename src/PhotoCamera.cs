/*
 * Switches between the two cameras, with photoModeActive tracking which one is on. On entering,
 * the photo camera takes the gameplay camera's position and rotation.
 */
using UnityEngine;

public class PhotoCamera : MonoBehaviour
{
    // Singleton
    public static PhotoCamera Instance;

    public bool photoModeActive;

    private void Awake()
    {
        Instance = this;
    }

    // Takes over from the gameplay camera where it stands
    public void EnterPhotoMode()
    {
        Camera gameplayCamera = GameplayCamera.Instance.GetCamera();
        transform.position = gameplayCamera.transform.position;
        transform.rotation = gameplayCamera.transform.rotation;
        gameplayCamera.enabled = false;
        GetComponent<Camera>().enabled = true;
        photoModeActive = true;
    }

    public void ExitPhotoMode()
    {
        // Exiting only swaps which camera is enabled; the photo camera keeps wherever it was last
        // placed.
        GetComponent<Camera>().enabled = false;
        GameplayCamera.Instance.GetCamera().enabled = true;
        photoModeActive = false;
    }
}
