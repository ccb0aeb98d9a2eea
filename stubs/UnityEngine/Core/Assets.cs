// Stand-ins for the engine's asset types: TextAsset (text, real), Texture, Texture2D, Sprite, AudioClip and Material.
// Nothing is drawn or played: art is a blank placeholder with its size, and a material keeps what is set on it.
using System.Collections.Generic;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly string m_Text;

        public TextAsset(string text)
        {
            m_Text = text ?? "";
        }

        public string text { get { return m_Text; } }
    }

    public class Texture : Object
    {
        internal int m_Width = 2;
        internal int m_Height = 2;

        public virtual int width { get { return m_Width; } }
        public virtual int height { get { return m_Height; } }
    }

    public class Texture2D : Texture
    {
        /// <summary>
        /// Unlike the engine's Texture2D, which allocates pixel storage, this constructor keeps
        /// only the width and height; the texture has no pixels to read or write.
        /// </summary>
        public Texture2D(int width, int height)
        {
            m_Width = width;
            m_Height = height;
        }
    }

    public sealed class Sprite : Object
    {
        internal Texture2D m_Texture;
        internal Rect m_Rect;
        internal Vector2 m_Pivot;

        internal Sprite() { }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { m_Texture = texture, m_Rect = rect, m_Pivot = pivot, name = texture != null ? texture.name : "" };
        }
    }

    public sealed class AudioClip : Object
    {
        internal AudioClip() { }
    }

    public class Material : Object
    {
        readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();

        internal Material() { }

        public Material(Material source)
        {
            if (source == null) return;
            name = source.name;
            color = source.color;
            mainTexture = source.mainTexture;
            foreach (var pair in source.m_Floats) m_Floats[pair.Key] = pair.Value;
        }

        public Color color { get; set; } = Color.white;

        public Texture mainTexture { get; set; }

        public void SetFloat(string name, float value)
        {
            m_Floats[name] = value;
        }
    }
}
