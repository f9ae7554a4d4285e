// Stand-in for the Unity build's ZXing.BarcodeWriter (Color32[] output), written over the ZXing.Net package.
using ZXing.Common;
using ZXing.Rendering;
using UnityEngine;

namespace ZXing
{
    public class BarcodeWriter : BarcodeWriter<Color32[]>
    {
        public BarcodeWriter() => Renderer = new Color32Renderer();

        // Matrix row y fills pixels y * width .. y * width + width - 1; black modules are opaque black.
        class Color32Renderer : IBarcodeRenderer<Color32[]>
        {
            public Color32[] Render(BitMatrix m, BarcodeFormat format, string content) => Render(m, format, content, null);
            public Color32[] Render(BitMatrix m, BarcodeFormat format, string content, EncodingOptions options)
            {
                var c = new Color32[m.Width * m.Height];
                for (int y = 0; y < m.Height; y++)
                    for (int x = 0; x < m.Width; x++)
                    {
                        byte v = m[x, y] ? (byte)0 : (byte)255;
                        c[y * m.Width + x] = new Color32(v, v, v, 255);
                    }
                return c;
            }
        }
    }
}
