/*
 * Asset holding one background look for BackgroundGenerator: sprite pools, facing, spacing,
 * animation choices and sky shader settings.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "Background Theme", menuName = "Lordarex/Background Theme", order = 1000)]
public class BackgroundTheme : ScriptableObject
{
    [Header("Sprites")]
    public List<BGSpriteSettings> uniqueSprites;
    public List<BGSpriteSettings> duplicableSprites;    

    [Tooltip("-1 is left, 0 is random and 1 is right.")]
    public int lookDirection;

    public Texture2D gradientTexture;
	public Gradient topGradient;
	public Gradient midGradient;
	public Gradient botGradient;

    /// <summary>
    /// Range of the random vertical gap between consecutive sprites; x is the smallest gap, y the
    /// largest.
    /// </summary>
    public Vector2 minMaxDensity = new Vector2(10, 30);

    [Header("Animation")]
    public float moveTimeScale = 1;
    public float scaleTimeScale = 1;

    /// <summary>
    /// None lets each sprite pick from its own flags; any other value is applied to every sprite.
    /// </summary>
    public BGAnimMove moveAnimOverride = BGAnimMove.None;
    public BGAnimScale scaleAnimOverride = BGAnimScale.None;

    [Header("Background sky")]
    [Range(0.001f, 0.999f)]
	public float middle = 0.5f;
    
    [Tooltip("Time in seconds for the background colors to loop")]
    public float loopTime = 10f;
    [Tooltip("Only works when gradientTexture is null")]    
    public int gradientResolution = 100;
}
