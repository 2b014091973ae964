/*
 * Data asset pairing a tutorial type with the text shown for it.
 */
using UnityEngine;

public class Tutorial : ScriptableObject
{
    public TutorialManager.TutorialType tType;
    public string text;
}
