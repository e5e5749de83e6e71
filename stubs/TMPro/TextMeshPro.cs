// Stand-in for the TextMeshPro plug-in: world and UI text components holding their text and colour.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Text : MaskableGraphic
    {
        [SerializeField]
        private string m_text = "";

        public float fontSize = 36f;

        public string text
        {
            get { return m_text; }
            set { m_text = value ?? ""; }
        }

        public float alpha
        {
            get { return color.a; }
            set { color = new Color(color.r, color.g, color.b, value); }
        }

        public void SetText(string value) => text = value;
    }

    /// <summary>Text drawn in the world.</summary>
    public class TextMeshPro : TMP_Text
    {
        public int sortingOrder;
    }

    /// <summary>Text drawn on a canvas.</summary>
    public class TextMeshProUGUI : TMP_Text
    {
    }
}
