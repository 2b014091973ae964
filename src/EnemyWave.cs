/*
 * Data asset holding a wave's intro sound and the enemy objects it lists; enemies starts as an
 * empty array, not null.
 */
using UnityEngine;

public class EnemyWave : ScriptableObject
{
    public AudioClip introSound;
    public GameObject[] enemies = new GameObject[0];
}
