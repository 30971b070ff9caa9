/*
 * Flags enum of swipe directions, where the compound members combine the single bits: Horizontal
 * is 1|2 = 3, Vertical is 4|16 = 20 and All is 23.
 */
using System;

[Flags]
public enum TKSwipeDirection
{
    Left = 1,
    Right = 2,
    Up = 4,
    Down = 16,

    Horizontal = Left | Right,
    Vertical = Up | Down,

    All = Left | Right | Up | Down
}
