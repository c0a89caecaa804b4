// Stand-in for Unity UI's Slider and TextMeshPro's TextMeshProUGUI: plain holders of what the Hud shows.
using UnityEngine;

namespace UnityEngine.UI
{
    public class Slider : MonoBehaviour
    {
        public float maxValue = 1f;
        float current;
        public float value { get => current; set => current = Mathf.Clamp(value, 0, maxValue); }
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : MonoBehaviour
    {
        public string text = "";
    }
}
