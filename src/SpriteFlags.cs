/*
 * Bit flags, one per border and corner, which can be combined; None is zero.
 */
using System;

[Flags]
public enum SpriteFlags {
    None = 0,
    TopBorder = 1,
    LeftBorder = 2,
    RightBorder = 4,
    BottomBorder = 8,
    TopLeftCorner = 16,
    TopRightCorner = 32,
    BottomLeftCorner = 64,
    BottomRightCorner = 128
}
