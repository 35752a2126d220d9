// Stand-in for Unity's UI graphics (Graphic, MaskableGraphic, Text, Image) and the text renderer's measures.
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour
    {
        public Color color { get; set; } = Color.white;
    }

    public class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        public virtual string text { get; set; } = "";
        public Font font { get; set; }
        public int fontSize { get; set; } = 14;
        public FontStyle fontStyle { get; set; }
        public bool resizeTextForBestFit { get; set; }
        public float preferredWidth => TextMetrics.Width(text, fontSize);
        public float preferredHeight => TextMetrics.Height(text, fontSize);

        internal override string Describe() => TextMetrics.Quote(text);
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }

        internal override string Describe() => sprite ? "[image " + sprite.name + "]" : "[image]";
    }

    /// <summary>
    /// The renderer stand-in's measures: a visible character (rich-text tags and combining marks not
    /// counted) is fontSize * 0.5 wide; preferred width is the widest line, height is lines * fontSize.
    /// </summary>
    internal static class TextMetrics
    {
        private static readonly Regex Tag = new Regex("</?[A-Za-z][A-Za-z-]*(=[^<>]*)?>");

        public static float Width(string text, float fontSize)
        {
            if (string.IsNullOrEmpty(text)) return 0;
            string plain = Tag.Replace(text, "");
            return plain.Split('\n').Max(line => line.Count(Visible)) * fontSize * 0.5f;
        }

        public static float Height(string text, float fontSize) =>
            string.IsNullOrEmpty(text) ? 0 : text.Split('\n').Length * fontSize;

        private static bool Visible(char c)
        {
            UnicodeCategory cat = CharUnicodeInfo.GetUnicodeCategory(c);
            return c != '\r' && cat != UnicodeCategory.NonSpacingMark && cat != UnicodeCategory.EnclosingMark && cat != UnicodeCategory.Format;
        }

        public static string Quote(string text) =>
            string.IsNullOrEmpty(text) ? null : "\"" + text.Replace("\r", "").Replace("\n", "\\n") + "\"";
    }
}
