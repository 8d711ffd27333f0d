/*
 * Converts SpriteFlags to and from strings and tests one bit at a time. Flags are always written
 * as a decimal int, but reading also accepts enum names.
 */
using System;

public static class SFHelper {
    public static SpriteFlags StringToSpriteFlags(string value) {
        if (string.IsNullOrEmpty(value)) {
            return SpriteFlags.None;
        }
        int bits;
        // Numeric text is cast unchecked, so "3" gives TopBorder and LeftBorder, and unknown bits
        // are kept.
        if (int.TryParse(value, out bits)) {
            return (SpriteFlags)bits;
        }
        SpriteFlags flags;
        // Enum.TryParse also takes comma-separated names such as "TopBorder, LeftBorder";
        // unparsable text gives None.
        return Enum.TryParse(value, out flags) ? flags : SpriteFlags.None;
    }

    public static string SpriteFlagToString(SpriteFlags flags) {
        // For example, TopBorder with BottomBorder is written as "9", which StringToSpriteFlags
        // reads back.
        return ((int)flags).ToString();
    }

    public static bool TopBorder(SpriteFlags flags) {
        // Each test masks one bit, so the other flags never affect the result.
        return (flags & SpriteFlags.TopBorder) != 0;
    }

    public static bool LeftBorder(SpriteFlags flags) {
        return (flags & SpriteFlags.LeftBorder) != 0;
    }

    public static bool RightBorder(SpriteFlags flags) {
        return (flags & SpriteFlags.RightBorder) != 0;
    }

    public static bool BottomBorder(SpriteFlags flags) {
        return (flags & SpriteFlags.BottomBorder) != 0;
    }

    public static bool TopLeftCorner(SpriteFlags flags) {
        return (flags & SpriteFlags.TopLeftCorner) != 0;
    }

    public static bool TopRightCorner(SpriteFlags flags) {
        return (flags & SpriteFlags.TopRightCorner) != 0;
    }

    public static bool BottomLeftCorner(SpriteFlags flags) {
        return (flags & SpriteFlags.BottomLeftCorner) != 0;
    }

    public static bool BottomRightCorner(SpriteFlags flags) {
        return (flags & SpriteFlags.BottomRightCorner) != 0;
    }
}
