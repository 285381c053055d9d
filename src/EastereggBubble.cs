/// <summary>
/// The rare bubble (1 in 1000) that Slingshot.ShootOutRemainingBubbles shoots away instead of a
/// colour at the end of a level. It is not a ColorBubble, so it never matches, holds no turn open
/// and gives no mana; its prefab alone makes it look different.
/// </summary>
public class EastereggBubble : BubbleGridObj
{
}
