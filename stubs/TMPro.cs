// Stand-in for TextMeshPro, not TextMeshPro itself: a text and its colour.
using UnityEngine;

namespace TMPro
{
    public class TMP_Text : Behaviour
    {
        public string text = "";
        public Color color = Color.white;
    }
}
