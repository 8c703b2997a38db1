// Stand-in for Unity's Color and ColorUtility.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    [Serializable]
    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public Color(float r, float g, float b) : this(r, g, b, 1f) { }

        public static Color white => new Color(1f, 1f, 1f, 1f);
        public static Color gray => new Color(0.5f, 0.5f, 0.5f, 1f);
        public static Color red => new Color(1f, 0f, 0f, 1f);
        public static Color cyan => new Color(0f, 1f, 1f, 1f);
        public static Color yellow => new Color(1f, 0.92156863f, 0.015686275f, 1f);

        public static Color Lerp(Color x, Color y, float t)
        {
            t = Mathf.Clamp01(t);
            return new Color(x.r + (y.r - x.r) * t, x.g + (y.g - x.g) * t, x.b + (y.b - x.b) * t, x.a + (y.a - x.a) * t);
        }

        // Unity compares colours as 4-vectors: equal when closer than 1e-5.
        public static bool operator ==(Color x, Color y)
        {
            float dr = x.r - y.r, dg = x.g - y.g, db = x.b - y.b, da = x.a - y.a;
            return dr * dr + dg * dg + db * db + da * da < 1e-10f;
        }
        public static bool operator !=(Color x, Color y) => !(x == y);

        public override bool Equals(object o) => o is Color c && r == c.r && g == c.g && b == c.b && a == c.a;
        public override int GetHashCode() => HashCode.Combine(r, g, b, a);
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
    }

    public static class ColorUtility
    {
        // The names Unity accepts besides '#' hex, with their values as RRGGBB.
        static readonly Dictionary<string, uint> s_Names = new Dictionary<string, uint>
        {
            ["red"] = 0xFF0000, ["cyan"] = 0x00FFFF, ["blue"] = 0x0000FF, ["darkblue"] = 0x0000A0, ["lightblue"] = 0xADD8E6,
            ["purple"] = 0x800080, ["yellow"] = 0xFFFF00, ["lime"] = 0x00FF00, ["fuchsia"] = 0xFF00FF, ["white"] = 0xFFFFFF,
            ["silver"] = 0xC0C0C0, ["grey"] = 0x808080, ["black"] = 0x000000, ["orange"] = 0xFFA500, ["brown"] = 0xA52A2A,
            ["maroon"] = 0x800000, ["green"] = 0x008000, ["olive"] = 0x808000, ["navy"] = 0x000080, ["teal"] = 0x008080,
            ["aqua"] = 0x00FFFF, ["magenta"] = 0xFF00FF,
        };

        // "#RGB", "#RGBA", "#RRGGBB", "#RRGGBBAA" (alpha FF when not given) or a name above, any case.
        public static bool TryParseHtmlString(string htmlString, out Color color)
        {
            color = default;
            if (string.IsNullOrEmpty(htmlString)) return false;
            string hex;
            if (htmlString[0] != '#')
            {
                if (!s_Names.TryGetValue(htmlString.ToLowerInvariant(), out var rgb)) return false;
                hex = rgb.ToString("X6");
            }
            else
            {
                hex = htmlString.Substring(1);
                if (hex.Length == 3 || hex.Length == 4)
                {
                    var wide = "";
                    foreach (var ch in hex) wide += new string(ch, 2);
                    hex = wide;
                }
                else if (hex.Length != 6 && hex.Length != 8) return false;
            }
            if (hex.Length == 6) hex += "FF";
            if (!uint.TryParse(hex, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out var v)) return false;
            color = new Color((v >> 24 & 0xFF) / 255f, (v >> 16 & 0xFF) / 255f, (v >> 8 & 0xFF) / 255f, (v & 0xFF) / 255f);
            return true;
        }
    }
}
