// Stand-in for TextMesh Pro's text component: it holds the text and colour and estimates its width.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Text : MaskableGraphic
    {
        public string text { get; set; } = string.Empty;

        /// <summary>
        /// A plain estimate: 10 units a character, 20 for a wide (CJK) one.
        /// </summary>
        public float preferredWidth
        {
            get
            {
                float width = 0f;
                foreach (char c in text)
                {
                    width += c > 0x2E80 ? 20f : 10f;
                }
                return width;
            }
        }
    }
}
