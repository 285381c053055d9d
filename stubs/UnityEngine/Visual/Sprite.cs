// Stand-in for UnityEngine.Sprite: a named rectangle of a texture; Resources hands out blank ones
// (no texture, an empty rect) for art that is not there.
namespace UnityEngine
{
    public sealed class Sprite : Object
    {
        Texture2D tex;
        Rect area;
        Vector2 pivotPixels;
        float ppu = 100f;

        public Sprite() { }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
            => new Sprite { tex = texture, area = rect, pivotPixels = new Vector2(pivot.x * rect.width, pivot.y * rect.height), ppu = pixelsPerUnit };

        public Texture2D texture => tex;
        public Rect rect => area;
        public Vector2 pivot => pivotPixels;
        public float pixelsPerUnit => ppu;
        public Bounds bounds => new Bounds(new Vector3((area.width / 2f - pivotPixels.x) / ppu, (area.height / 2f - pivotPixels.y) / ppu, 0f),
                                           new Vector3(area.width / ppu, area.height / ppu, 0f));
    }
}
