/// <summary>
/// A ColorBubble kind that adds nothing to its base class.
/// </summary>
public class PinkBubble : ColorBubble {
}
