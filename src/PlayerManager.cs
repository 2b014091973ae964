/*
 * Shared through Instance; PlayerOne returns Rewired's player at index 0.
 */
using Rewired;
using UnityEngine;

public class PlayerManager : MonoBehaviour
{
    // Singleton
    public static PlayerManager Instance;

    private void Awake()
    {
        Instance = this;
    }

    public Player PlayerOne()
    {
        return ReInput.players.GetPlayer(0);
    }
}
