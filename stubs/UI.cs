// Stand-in for TextMeshPro's TMP_Text and Unity UI's Text; no setter runs through another.
namespace TMPro
{
    public class TMP_Text : UnityEngine.Component
    {
        private string m_text;

        public string text
        {
            get => m_text;
            set => m_text = value;
        }

        public void SetText(string sourceText) => m_text = sourceText;
        public void SetText(string sourceText, bool syncTextInputBox) => m_text = sourceText;
    }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text { get; set; }
    }
}
