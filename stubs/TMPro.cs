// A stand-in for TextMesh Pro, with only the text component that the game's scripts use.
using UnityEngine;

namespace TMPro
{
    public class TextMeshProUGUI : Component
    {
        public string text;
    }
}
