// Stand-in for the TextMeshPro plug-in: world and UI text components holding their text and colour.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Text : MaskableGraphic
    {
        [SerializeField]
        private string m_text = "";

        public string text
        {
            get { return m_text; }
            set { m_text = value ?? ""; }
        }
    }

    /// <summary>Text drawn in the world.</summary>
    public class TextMeshPro : TMP_Text
    {
    }

    /// <summary>Text drawn on a canvas.</summary>
    public class TextMeshProUGUI : TMP_Text
    {
    }
}
