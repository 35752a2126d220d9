// Stand-in for TextMesh Pro (TMPro): text components measured by the same renderer stand-in as UI Text.
using System;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_FontAsset : UnityEngine.Object { }

    [Serializable]
    public class TMP_Style
    {
        public string name { get; set; }
    }

    public abstract class TMP_Text : MaskableGraphic
    {
        public virtual string text { get; set; } = "";
        public float fontSize { get; set; } = 36;
        public TMP_FontAsset font { get; set; }
        public TMP_Style textStyle { get; set; }
        public float preferredWidth => TextMetrics.Width(text, fontSize);
        public float preferredHeight => TextMetrics.Height(text, fontSize);

        internal override string Describe() => TextMetrics.Quote(text);
    }

    public class TextMeshProUGUI : TMP_Text { }
}
