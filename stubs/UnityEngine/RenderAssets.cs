// Stand-in for Unity's rendering assets (Texture2D, Sprite, Material, Shader, Mesh, SpriteAtlas), written from this project's callers.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextureFormat { ARGB32, RGBA32 }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        Color[] pixels;

        public Texture2D(int width, int height, TextureFormat format = TextureFormat.RGBA32, bool mipChain = true) => Resize(width, height);

        void Resize(int w, int h)
        {
            width = w;
            height = h;
            pixels = new Color[w * h];
        }

        // Rows run bottom-up: pixel (x, y) is at y * width + x.
        public Color[] GetPixels(int x, int y, int w, int h)
        {
            var r = new Color[w * h];
            for (int j = 0; j < h; j++)
                Array.Copy(pixels, (y + j) * width + x, r, j * w, w);
            return r;
        }
        public Color32[] GetPixels32() => Array.ConvertAll(pixels, c => (Color32)c);
        public void SetPixels(Color[] c) => c.CopyTo(pixels, 0);
        /// <summary>
        /// Replaces the buffer whatever the array's length, unlike Unity, which rejects an array of
        /// the wrong size.
        /// </summary>
        public void SetPixels32(Color32[] c) => pixels = Array.ConvertAll(c, p => (Color)p);
        /// <summary>
        /// Does nothing here, unlike Unity, which uploads the pixels to the GPU; GetPixels already
        /// sees the changes without this call.
        /// </summary>
        public void Apply() { }

        // Rows of textures left to right, halved until they fit maxSize; rects in 0..1 UV space.
        public Rect[] PackTextures(Texture2D[] textures, int padding, int maxSize)
        {
            var r = new Rect[textures.Length];
            for (float s = 1; ; s /= 2)
            {
                int x = 0, y = 0, row = 0, w = 0;
                for (int i = 0; i < textures.Length; i++)
                {
                    int tw = Math.Max(1, (int)(textures[i].width * s)), th = Math.Max(1, (int)(textures[i].height * s));
                    if (x > 0 && x + tw > maxSize)
                    {
                        x = 0;
                        y += row + padding;
                        row = 0;
                    }
                    r[i] = new Rect(x, y, tw, th);
                    x += tw + padding;
                    row = Math.Max(row, th);
                    w = Math.Max(w, x - padding);
                }
                int h = y + row;
                if (w > maxSize || h > maxSize) continue;
                Resize(Math.Max(w, 1), Math.Max(h, 1));
                for (int i = 0; i < r.Length; i++)
                {
                    Texture2D t = textures[i];
                    for (int j = 0; j < r[i].height; j++)
                        for (int k = 0; k < r[i].width; k++)
                            pixels[((int)r[i].y + j) * width + (int)r[i].x + k] = t.pixels[(int)(j / s) * t.width + (int)(k / s)];
                    r[i] = new Rect(r[i].x / width, r[i].y / height, r[i].width / width, r[i].height / height);
                }
                return r;
            }
        }

        // Reads the size from a PNG or JPEG header; the pixels stay blank (nothing is decoded).
        public bool LoadImage(byte[] d)
        {
            int w = 0, h = 0;
            if (d.Length > 24 && d[0] == 0x89 && d[1] == 'P')
            {
                w = d[16] << 24 | d[17] << 16 | d[18] << 8 | d[19];
                h = d[20] << 24 | d[21] << 16 | d[22] << 8 | d[23];
            }
            else if (d.Length > 4 && d[0] == 0xFF && d[1] == 0xD8)
                for (int i = 2; i + 8 < d.Length && d[i] == 0xFF; i += 2 + (d[i + 2] << 8 | d[i + 3]))
                {
                    int m = d[i + 1];
                    if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC)
                    {
                        h = d[i + 5] << 8 | d[i + 6];
                        w = d[i + 7] << 8 | d[i + 8];
                        break;
                    }
                }
            if (w <= 0 || h <= 0) return false;
            Resize(w, h);
            return true;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) =>
            new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height) };
    }

    public class Shader : Object { }

    public class Material : Object
    {
        public Shader shader;
        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

        public Material(Shader shader) => this.shader = shader;
        public Material(Material source) : this(source?.shader)
        {
            if (source != null) CopyPropertiesFromMaterial(source);
        }

        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        public Texture GetTexture(string name) => textures.TryGetValue(name, out var t) ? t : null;
        public void SetTexture(string name, Texture t) => textures[name] = t;
        /// <summary>
        /// Only texture slots exist here, so only textures are copied, unlike Unity, which copies
        /// every shader property.
        /// </summary>
        public void CopyPropertiesFromMaterial(Material m)
        {
            foreach (var kv in m.textures) textures[kv.Key] = kv.Value;
        }
    }

    public class Mesh : Object
    {
        /// <summary>
        /// Plain fields: reading one hands out the stored array, so writing into it changes the
        /// mesh, unlike Unity's properties, which return copies.
        /// </summary>
        public Vector3[] vertices = new Vector3[0];
        public Vector2[] uv = new Vector2[0];
        public int[] triangles = new int[0];

        // Always one submesh; null meshes are skipped.
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes = true, bool useMatrices = true)
        {
            var v = new List<Vector3>();
            var u = new List<Vector2>();
            var t = new List<int>();
            foreach (var c in combine)
            {
                if (c.mesh == null) continue;
                int b = v.Count;
                foreach (var p in c.mesh.vertices) v.Add(useMatrices ? c.transform.MultiplyPoint3x4(p) : p);
                u.AddRange(c.mesh.uv);
                foreach (int i in c.mesh.triangles) t.Add(b + i);
            }
            vertices = v.ToArray();
            uv = u.ToArray();
            triangles = t.ToArray();
        }
    }

    public struct CombineInstance
    {
        public Mesh mesh;
        public Matrix4x4 transform;
    }
}

namespace UnityEngine.U2D
{
    /// <summary>ResMgr.LoadAtlas hands it on; no member is called.</summary>
    public class SpriteAtlas : Object { }
}

namespace UnityEngine.Rendering
{
    // RenderSorting imports this namespace and uses nothing from it.
    public enum ShadowCastingMode { Off, On }
}
