// Stand-in for UnityEngine's Texture, Texture2D, RenderTexture and Graphics.Blit: textures hold their size
// and pixels; nothing is drawn.
namespace UnityEngine
{
    public enum FilterMode { Point = 0, Bilinear = 1 }

    public class Texture : Object
    {
        protected int w, h;
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
    }

    public class Texture2D : Texture
    {
        readonly Color[] pixels;

        public Texture2D(int width, int height)
        {
            w = width; h = height;
            pixels = new Color[width * height];
        }

        public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < w && y < h) pixels[y * w + x] = color; }
        public void Apply() { }
    }

    public class RenderTexture : Texture { }

    public static class Graphics
    {
        /// <summary>
        /// Unity renders source into dest, through mat when given. These overloads leave dest
        /// untouched.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest) { }
        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass = -1) { }
    }
}
