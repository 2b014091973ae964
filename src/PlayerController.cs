/*
 * Holds the player's index, body parts and energy. The player counts as alive only while energy is
 * above zero. OverrideSetEnergy writes energy directly, with no limit.
 */
using UnityEngine;

public class PlayerController : MonoBehaviour
{
    public int playerIndex;
    public GameObject hips;
    public Transform torso;
    public float energy = 100f;

    public bool IsAlive
    {
        get { return energy > 0; }
    }

    public int GetPlayerIndex()
    {
        return playerIndex;
    }

    public void OverrideSetEnergy(float newEnergy)
    {
        energy = newEnergy;
    }
}
