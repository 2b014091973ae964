/*
 * Shared holder, through Instance, for the monster in play; BuildScene sets activeMonster on each
 * Mission load.
 */
using UnityEngine;

public class MonsterManager : MonoBehaviour
{
    // Singleton
    public static MonsterManager Instance;

    public GameObject activeMonster;

    private void Awake()
    {
        Instance = this;
    }
}
