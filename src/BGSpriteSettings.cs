using UnityEngine;

/// <summary>
/// Settings asset that decides what animations are on a background sprite.
/// </summary>
[CreateAssetMenu(fileName = "Background Sprite Settings", menuName = "Lordarex/Background Sprite Settings", order = 1000)]
public class BGSpriteSettings : ScriptableObject {
	/// <summary>
	/// Nothing shown here reads these fields. BGSprite takes its move and scale values as method
	/// arguments.
	/// </summary>
	public Sprite sprite;
    public BGAnimMove moveAnims;
    public BGAnimScale scaleAnims;
}
