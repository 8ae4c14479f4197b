// Stand-in for Unity's Texture, Texture2D and TextureFormat (UnityEngine): sizes and really kept pixels; nothing is uploaded or drawn.
namespace UnityEngine
{
    public enum TextureFormat
    {
        Alpha8 = 1,
        RGBA32 = 4,
        ARGB32 = 5,
    }

    public class Texture : Object
    {
        protected int w, h;
        public int width { get { return w; } }
        public int height { get { return h; } }
    }

    public class Texture2D : Texture
    {
        Color[] pixels;
        public TextureFormat format { get; private set; }

        /// <summary>
        /// The mipChain argument is ignored and only one level of pixels is kept, unlike Unity,
        /// which gives the texture mip levels when it is true.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            w = width;
            h = height;
            this.format = format;
            pixels = new Color[width * height];
            if (format == TextureFormat.Alpha8)
            {
                for (int i = 0; i < pixels.Length; i++)
                {
                    pixels[i] = new Color(1f, 1f, 1f, 0f);
                }
            }
        }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        // Placeholder texture (blank art).
        internal Texture2D() : this(2, 2)
        {
        }

        protected internal override Object CloneAsset()
        {
            Texture2D copy = (Texture2D)base.CloneAsset();
            copy.pixels = (Color[])pixels.Clone();
            return copy;
        }

        // Coordinates outside the texture wrap around (the default repeat wrap mode).
        int Index(int x, int y)
        {
            x %= width;
            y %= height;
            if (x < 0) x += width;
            if (y < 0) y += height;
            return y * width + x;
        }

        static float Byte(float v)
        {
            return System.MathF.Round(Mathf.Clamp01(v) * 255f, System.MidpointRounding.AwayFromZero) / 255f;
        }

        public Color GetPixel(int x, int y)
        {
            return pixels[Index(x, y)];
        }

        public void SetPixel(int x, int y, Color color)
        {
            switch (format)
            {
                case TextureFormat.Alpha8:
                    color = new Color(1f, 1f, 1f, Byte(color.a));
                    break;
                case TextureFormat.RGBA32:
                case TextureFormat.ARGB32:
                    color = new Color(Byte(color.r), Byte(color.g), Byte(color.b), Byte(color.a));
                    break;
            }
            pixels[Index(x, y)] = color;
        }

        /// <summary>
        /// Does nothing in this stub, since nothing is uploaded; in Unity, Apply copies the set
        /// pixels to the GPU.
        /// </summary>
        public void Apply()
        {
        }
    }
}
