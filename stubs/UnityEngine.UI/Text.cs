// Stand-in for Unity's uGUI Text and Image (UnityEngine.UI) and TextAnchor, written from this project's callers.
namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
}

namespace UnityEngine.UI
{
    /// <summary>
    /// Lays out without wrapping: a character is fontSize/2 wide if ASCII, else fontSize wide, and a line is fontSize high.
    /// Each character, white space and '\n' included ('\n' zero-wide at its line's end), is one quad: 6 stream vertices.
    /// </summary>
    public class Text : Graphic
    {
        [SerializeField] string m_Text = "";
        [SerializeField] int m_FontSize = 14;
        [SerializeField] TextAnchor m_Alignment;

        public virtual string text { get => m_Text; set { value = value ?? ""; if (m_Text == value) return; m_Text = value; SetVerticesDirty(); } }
        public int fontSize { get => m_FontSize; set { if (m_FontSize == value) return; m_FontSize = value; SetVerticesDirty(); } }
        public TextAnchor alignment { get => m_Alignment; set { if (m_Alignment == value) return; m_Alignment = value; SetVerticesDirty(); } }
        public virtual float preferredWidth => Measure(m_Text, m_FontSize, out _);

        internal static float CharWidth(char c, float size) => c == '\n' ? 0 : c < 128 ? size / 2 : size;

        /// <summary>Width of the widest line; lines counts the lines.</summary>
        internal static float Measure(string s, float size, out int lines)
        {
            float max = 0, w = 0;
            lines = 1;
            foreach (char c in s)
            {
                if (c == '\n') { lines++; w = 0; continue; }
                w += CharWidth(c, size);
                max = Mathf.Max(max, w);
            }
            return max;
        }

        protected override void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
            Rect r = rectTransform.rect;
            string[] lines = m_Text.Split('\n');
            int a = (int)m_Alignment;
            float h = m_FontSize, top = Mathf.Lerp(r.yMax, r.yMin + lines.Length * h, a / 3 * 0.5f);
            for (int j = 0; j < lines.Length; j++)
            {
                string line = j < lines.Length - 1 ? lines[j] + "\n" : lines[j];
                float x = Mathf.Lerp(r.xMin, r.xMax - Measure(line, h, out _), a % 3 * 0.5f), y = top - j * h;
                foreach (char c in line)
                {
                    float w = CharWidth(c, h);
                    vh.AddQuad(x, y - h, x + w, y, color);
                    x += w;
                }
            }
        }
    }

    public class Image : Graphic, ICanvasRaycastFilter
    {
        Sprite m_Sprite;
        public Sprite sprite { get => m_Sprite; set { if (m_Sprite == value) return; m_Sprite = value; SetAllDirty(); } }
        public virtual bool IsRaycastLocationValid(Vector2 screenPoint, Camera eventCamera) => true;
    }
}
