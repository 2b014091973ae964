using UnityEngine;

public class UICompass : MonoBehaviour
{
    private Transform target;

    public void SetTarget(Transform newTarget)
    {
        target = newTarget;
    }

    private void Update()
    {
        // Point the marker from the middle of the screen toward the target; behind the camera the
        // projection is mirrored
        Vector3 viewportPos = GameplayCamera.Instance.GetCamera().WorldToViewportPoint(target.position);
        float side = viewportPos.z < 0 ? -1f : 1f;
        float angle = Mathf.Atan2((viewportPos.y - 0.5f) * side, (viewportPos.x - 0.5f) * side) * Mathf.Rad2Deg;
        transform.rotation = Quaternion.Euler(0f, 0f, angle - 90f);
    }
}
