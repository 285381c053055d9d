/*
 * Bit flags for background animation scaling, which can be combined with bitwise OR.
 */
using System;

[Flags]
public enum BGAnimScale
{
    /// <summary>
    /// None is 1, so a zero value has no name.
    /// </summary>
    None = 1,
    Cloudlike = 2,
    Subtle = 4,
}
