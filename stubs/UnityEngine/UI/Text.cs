// Stand-in for the engine's UnityEngine.UI.Text: the string is stored (null reads back as empty, as in the
// engine); no font is laid out, so the text generator holds no glyphs.
namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
        [SerializeField] protected string m_Text = string.Empty;

        [System.NonSerialized] TextGenerator m_TextCache;

        public virtual string text
        {
            get { return m_Text; }
            set
            {
                string newText = value ?? string.Empty;
                if (m_Text == newText) return;
                m_Text = newText;
                SetVerticesDirty();
            }
        }

        public TextGenerator cachedTextGenerator
        {
            get { return m_TextCache ?? (m_TextCache = new TextGenerator()); }
        }

        /// <summary>No canvas scaling and no font: one pixel per unit.</summary>
        public float pixelsPerUnit
        {
            get { return 1f; }
        }

        public TextGenerationSettings GetGenerationSettings(Vector2 extents)
        {
            var settings = new TextGenerationSettings();
            settings.generationExtents = extents;
            return settings;
        }
    }
}
