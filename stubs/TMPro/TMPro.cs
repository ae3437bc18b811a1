// Stand-in for TextMesh Pro (namespace TMPro): the font asset and the 3D text component. Not the
// package's code: written from what the game calls. No text is laid out or drawn; the component
// keeps its text, font and colour, and renderedWidth is a rough estimate from the text's length.
using System;
using UnityEngine;

namespace TMPro
{
    public class TMP_FontAsset : UnityEngine.Object
    {
    }

    public class TextMeshPro : Component
    {
        public string text = "";
        public TMP_FontAsset font;
        public Color color = Color.white;
        public float fontSize = 36f;

        /// <summary>
        /// Width of the text in world units, estimated as half the font size (in tenths of a unit)
        /// per character of the longest line: more than zero whenever there is visible text.
        /// </summary>
        public float renderedWidth
        {
            get
            {
                if (string.IsNullOrEmpty(text))
                {
                    return 0f;
                }
                int longest = 0;
                foreach (string line in text.Split('\n'))
                {
                    longest = Math.Max(longest, line.TrimEnd('\r').Length);
                }
                return longest * 0.5f * fontSize / 10f;
            }
        }
    }
}
