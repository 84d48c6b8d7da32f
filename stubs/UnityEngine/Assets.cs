// Stand-in for the Unity engine (TextAsset, Sprite, Texture, Texture2D, RenderTexture, AudioClip, Material): blank assets that hold their values.
using System.Collections.Generic;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public class Texture : Object
    {
        public int width = 256, height = 256;
    }

    public class Texture2D : Texture { }

    public class RenderTexture : Texture
    {
        public int depth;
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; this.depth = depth; }
    }

    public class Sprite : Object
    {
        Texture2D tex;
        public Texture2D texture { get { return tex ?? (tex = new Texture2D { name = name }); } }
    }

    public class AudioClip : Object
    {
        public float length;
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();
        /// <summary>
        /// True only for names set on this object, while Unity checks whether the material's shader
        /// declares the property.
        /// </summary>
        public bool HasProperty(string name) { return values.ContainsKey(name); }
        public void SetColor(string name, Color value) { values[name] = value; }
        public void SetFloat(string name, float value) { values[name] = value; }
        public float GetFloat(string name) { return values.TryGetValue(name, out var v) && v is float f ? f : 0f; }
        public void SetTexture(string name, Texture value) { values[name] = value; }
        public Texture GetTexture(string name) { return values.TryGetValue(name, out var v) ? v as Texture : null; }
        public void SetTextureScale(string name, Vector2 value) { values[name + "_ST"] = value; }
    }
}
