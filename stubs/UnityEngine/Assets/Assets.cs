// Stand-in for Unity's asset types: TextAsset, ScriptableObject, Texture/Texture2D, Sprite, Material.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using StbImageSharp;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] m_Bytes;

        public TextAsset() : this("") { }
        public TextAsset(string text) { m_Bytes = Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(string name, byte[] bytes) { m_Name = name; m_Bytes = bytes; }

        public string text => DecodeText(m_Bytes);
        public byte[] bytes => m_Bytes;

        // UTF-8, without the byte order mark.
        static string DecodeText(byte[] b)
        {
            if (b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF)
                return Encoding.UTF8.GetString(b, 3, b.Length - 3);
            return Encoding.UTF8.GetString(b);
        }

        public override string ToString() => text;
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.m_Name = "";
            return so;
        }
    }

    public class Texture : Object
    {
        internal int m_Width;
        internal int m_Height;

        public virtual int width => m_Width;
        public virtual int height => m_Height;
    }

    // Pixels are clear until SetPixel sets them; an image file gives its own pixels (decoded by StbImageSharp).
    public sealed class Texture2D : Texture
    {
        readonly Color[] m_Pixels;

        public Texture2D(int width, int height)
        {
            m_Width = Math.Max(0, width);
            m_Height = Math.Max(0, height);
            m_Pixels = new Color[m_Width * m_Height];
        }

        // The file's rows come top first; a texture's row 0 is the bottom one, as in Unity.
        internal static Texture2D Read(string file)
        {
            ImageResult img = ImageResult.FromMemory(File.ReadAllBytes(file), ColorComponents.RedGreenBlueAlpha);
            Texture2D tex = new Texture2D(img.Width, img.Height);
            for (int i = 0; i < tex.m_Pixels.Length; i++)
                tex.m_Pixels[(img.Height - 1 - i / img.Width) * img.Width + i % img.Width] = new Color32(img.Data[4 * i], img.Data[4 * i + 1], img.Data[4 * i + 2], img.Data[4 * i + 3]);
            return tex;
        }

        // Coordinates outside the texture are clamped to its edge.
        public Color GetPixel(int x, int y)
        {
            if (m_Pixels.Length == 0) return new Color(0f, 0f, 0f, 0f);
            x = Mathf.Clamp(x, 0, m_Width - 1);
            y = Mathf.Clamp(y, 0, m_Height - 1);
            return m_Pixels[y * m_Width + x];
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && x < m_Width && y >= 0 && y < m_Height) m_Pixels[y * m_Width + x] = color;
        }
    }

    public sealed class Sprite : Object
    {
        Texture2D m_Texture;
        Rect m_Rect;
        Vector2 m_Pivot;
        float m_PixelsPerUnit = 100f;

        Sprite() { }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            return new Sprite { m_Texture = texture, m_Rect = rect, m_Pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), m_PixelsPerUnit = pixelsPerUnit };
        }

        // The sprite of an image file: its whole texture, pivot in the middle.
        internal static Sprite Read(string file, string name)
        {
            Texture2D tex = Texture2D.Read(file);
            tex.m_Name = name;
            Sprite s = Create(tex, new Rect(0f, 0f, tex.width, tex.height), new Vector2(0.5f, 0.5f));
            s.m_Name = name;
            return s;
        }

        public Texture2D texture => m_Texture;
        public Rect rect => m_Rect;
        public Vector2 pivot => m_Pivot;
        public Bounds bounds => new Bounds(new Vector3((m_Rect.width / 2f - m_Pivot.x) / m_PixelsPerUnit, (m_Rect.height / 2f - m_Pivot.y) / m_PixelsPerUnit, 0f), new Vector3(m_Rect.width / m_PixelsPerUnit, m_Rect.height / m_PixelsPerUnit, 0f));
    }

    // A material asset (a .mat file): only its name is kept, as nothing is drawn.
    public class Material : Object
    {
        internal Material(string name) { m_Name = name; }
    }

    // Turns an asset file into an asset object, by extension (shared by Resources and AssetBundle).
    internal static class AssetFiles
    {
        static readonly HashSet<string> s_TextExt = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { ".txt", ".json", ".bytes", ".csv", ".xml", ".html", ".htm", ".yaml", ".fnt" };
        static readonly HashSet<string> s_ImageExt = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { ".png", ".jpg", ".jpeg", ".tga", ".psd", ".bmp" };

        internal static bool IsAsset(string file)
        {
            string ext = Path.GetExtension(file);
            if (Path.GetFileName(file).StartsWith(".")) return false;
            return ext.Equals(".prefab", StringComparison.OrdinalIgnoreCase) || ext.Equals(".mat", StringComparison.OrdinalIgnoreCase)
                || s_TextExt.Contains(ext) || s_ImageExt.Contains(ext);
        }

        // The type Load would give for the file.
        internal static Type AssetType(string file)
        {
            string ext = Path.GetExtension(file);
            if (ext.Equals(".prefab", StringComparison.OrdinalIgnoreCase)) return typeof(GameObject);
            if (ext.Equals(".mat", StringComparison.OrdinalIgnoreCase)) return typeof(Material);
            if (s_TextExt.Contains(ext)) return typeof(TextAsset);
            if (s_ImageExt.Contains(ext)) return typeof(Sprite);
            return null;
        }

        // Whether a file can give an asset of the requested type (an image gives a Sprite or a Texture2D).
        internal static bool Gives(string file, Type requested)
        {
            Type t = AssetType(file);
            if (t == null) return false;
            if (requested == null || requested.IsAssignableFrom(t)) return true;
            return t == typeof(Sprite) && requested.IsAssignableFrom(typeof(Texture2D));
        }

        // Reads an asset that is not a prefab.
        internal static Object Read(string file, Type requested)
        {
            string name = Path.GetFileNameWithoutExtension(file);
            Type t = AssetType(file);
            if (t == typeof(TextAsset)) return new TextAsset(name, File.ReadAllBytes(file));
            if (t == typeof(Material)) return new Material(name);
            if (t == typeof(Sprite))
            {
                Sprite s = Sprite.Read(file, name);
                return requested != null && !requested.IsAssignableFrom(typeof(Sprite)) ? (Object)s.texture : s;
            }
            return null;
        }
    }
}
