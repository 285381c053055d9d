using UnityEngine;

/// <summary>
/// Named colours of the game.
/// </summary>
public static class Colors {
    public static readonly Color Cyan = new Color(0f, 1f, 1f);
    public static readonly Color White = new Color(1f, 1f, 1f);
    public static readonly Color Pink = new Color(1f, 0.41f, 0.71f);
}
