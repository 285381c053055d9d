/*
 * Bit flags for background animation movement, which can be combined with bitwise OR.
 */
using System;

[Flags]
public enum BGAnimMove
{
    /// <summary>
    /// None is 1, not 0, so default(BGAnimMove) matches no named member.
    /// </summary>
    None = 1,
    BopUpAndDown = 2,
    BobLeftAndRight = 4,
    FlyInADirectionAndRepeat = 8,
    FlyAndSine = 0x10,
    BobInEveryDirection = 0x20,
}
