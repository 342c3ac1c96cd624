// Stand-in for the absent engine (UnityEngine): textures (Texture, Texture2D with PNG/JPG decoding through StbImageSharp).
using System;
using StbImageSharp;

namespace UnityEngine
{
    public enum TextureFormat { RGBA32 = 4, ARGB32 = 5 }
    public enum TextureWrapMode { Repeat, Clamp }

    public class Texture : Object
    {
        public int width { get; set; }
        public int height { get; set; }
        public TextureWrapMode wrapMode;
    }

    // Pixels are kept as RGBA bytes, row 0 at the bottom as the engine counts them.
    public class Texture2D : Texture
    {
        byte[] pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            this.width = width; this.height = height;
            pixels = new byte[Math.Max(0, width * height * 4)];
        }

        // Decodes PNG/JPG bytes; the texture takes the image's size. False (and an 8x8 texture) if undecodable.
        public bool LoadImage(byte[] data)
        {
            ImageResult img = null;
            try { if (data != null && data.Length > 0) img = ImageResult.FromMemory(data, ColorComponents.RedGreenBlueAlpha); }
            catch (Exception) { img = null; }
            if (img == null) { width = height = 8; pixels = new byte[8 * 8 * 4]; return false; }
            width = img.Width; height = img.Height;
            pixels = new byte[width * height * 4];
            int row = width * 4;
            for (int y = 0; y < height; y++) Buffer.BlockCopy(img.Data, (height - 1 - y) * row, pixels, y * row, row);
            return true;
        }

        int Index(int x, int y)
        {
            x = Math.Clamp(x, 0, Math.Max(0, width - 1)); y = Math.Clamp(y, 0, Math.Max(0, height - 1));
            return (y * width + x) * 4;
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (pixels.Length == 0) return;
            int i = Index(x, y);
            pixels[i] = Byte(color.r); pixels[i + 1] = Byte(color.g); pixels[i + 2] = Byte(color.b); pixels[i + 3] = Byte(color.a);
        }
        static byte Byte(float f) { return (byte)Math.Round(Math.Clamp(f, 0f, 1f) * 255); }

        public void Apply() { }
    }
}
