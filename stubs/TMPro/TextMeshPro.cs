// Stand-in for TextMesh Pro (TMPro: TMP_Text, TextMeshProUGUI, TMP_InputField, TMP_SpriteAsset, FontStyles), written from this project's callers.
using System;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    [Flags]
    public enum FontStyles { Normal = 0, Bold = 1, Italic = 2, Underline = 4, LowerCase = 8, UpperCase = 16, SmallCaps = 32, Strikethrough = 64, Superscript = 128, Subscript = 256, Highlight = 512 }

    public class TMP_SpriteAsset : UnityEngine.Object { }

    /// <summary>Measured like Text (ASCII fontSize/2 wide, else fontSize; lines fontSize high); a &lt;sprite…&gt; tag is one fontSize-wide glyph, other tags take no room.</summary>
    public abstract class TMP_Text : Graphic
    {
        string m_text = "";
        public virtual string text { get => m_text; set { value = value ?? ""; if (m_text == value) return; m_text = value; SetVerticesDirty(); } }
        public float fontSize { get; set; } = 36;
        public TMP_SpriteAsset spriteAsset { get; set; }
        public float preferredWidth => Text.Measure(Visible(), fontSize, out _);
        public float preferredHeight { get { Text.Measure(Visible(), fontSize, out int lines); return m_text.Length == 0 ? 0 : lines * fontSize; } }

        string Visible() => Regex.Replace(Regex.Replace(m_text, "<sprite[^>]*>", "\u3000"), "<[^>]*>", "");
    }

    public class TextMeshProUGUI : TMP_Text { }

    /// <summary>onEndEdit is raised by whoever ends the edit (a test or host); setting text raises nothing.</summary>
    public class TMP_InputField : UIBehaviour
    {
        string m_Text = "";
        public string text { get => m_Text; set => m_Text = value ?? ""; }
        public UnityEvent<string> onEndEdit { get; set; } = new UnityEvent<string>();
    }
}
