/*
 * Each Update moves the object in a straight line toward target at speed units per second, scaled
 * by frame time, and stops exactly on it; with no target it stays put.
 */
using UnityEngine;

public class EnemyVehicle : MonoBehaviour
{
    public Transform target;
    public float speed = 8f;

    private void Update()
    {
        // Drive toward the target
        if (target != null)
        {
            transform.position = Vector3.MoveTowards(transform.position, target.position, speed * Time.deltaTime);
        }
    }
}
