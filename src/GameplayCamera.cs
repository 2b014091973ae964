using UnityEngine;

public class GameplayCamera : MonoBehaviour
{
    // Singleton
    public static GameplayCamera Instance;

    public bool manualOverride;
    public Vector3 offset = new Vector3(0f, 20f, -30f);

    private void Awake()
    {
        Instance = this;
    }

    public Camera GetCamera()
    {
        return GetComponent<Camera>();
    }

    // Puts the camera at its offset from the active monster, looking at it
    public void SnapToTarget()
    {
        Vector3 target = MonsterManager.Instance.activeMonster.transform.position;
        transform.position = target + offset;
        transform.forward = target - transform.position;
    }
}
