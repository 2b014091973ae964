/*
 * Holds one player's experience fill bar and label, which BuildScene fills in.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PlayerHUD : MonoBehaviour
{
    public Image expFill;
    public TMP_Text expLabel;
}
