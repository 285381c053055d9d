// Stand-in for UnityEngine.Sprite: every sprite is blank (no texture, an empty rect); Resources hands them
// out for art that is not there.
namespace UnityEngine
{
    public sealed class Sprite : Object
    {
        public Sprite() { }

        public Rect rect => default;
        public Bounds bounds => new Bounds(Vector3.zero, Vector3.zero);
    }
}
