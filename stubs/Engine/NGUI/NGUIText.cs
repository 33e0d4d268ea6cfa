// Stand-in for NGUI (NGUIText: colour encoding and markup symbols), written from the project's callers.
using System.Globalization;
using UnityEngine;

// The markup symbols are [b] [i] [u] [s] [c] [sub] [sup] and their closing forms ([/b], ...),
// [-] (ends the last colour), [RRGGBB] and [RRGGBBAA] (start a colour), [url=...] and [/url].
public static class NGUIText
{
    // "RRGGBB", two upper-case hex digits per channel.
    public static string EncodeColor24(Color c)
    {
        return Channel(c.r).ToString("X2") + Channel(c.g).ToString("X2") + Channel(c.b).ToString("X2");
    }

    private static int Channel(float value)
    {
        int v = (int)System.Math.Round(value * 255f);
        return v < 0 ? 0 : v > 255 ? 255 : v;
    }

    // True when a markup symbol starts at index, which then moves past it.
    public static bool ParseSymbol(string text, ref int index)
    {
        BetterList<Color> colors = null;
        int sub = 0;
        bool bold = false;
        bool italic = false;
        bool underline = false;
        bool strike = false;
        bool uppercase = false;
        return ParseSymbol(text, ref index, colors, false, ref sub, ref bold, ref italic, ref underline, ref strike, ref uppercase);
    }

    // The same, keeping the state the symbol changes: a colour is added to colors (its alpha
    // multiplied into the colour when premultiply is set) and [-] removes the last one, leaving the
    // first; sub is 1 inside [sub], 2 inside [sup] and 0 otherwise; [c] sets uppercase.
    public static bool ParseSymbol(string text, ref int index, BetterList<Color> colors, bool premultiply, ref int sub,
        ref bool bold, ref bool italic, ref bool underline, ref bool strike, ref bool uppercase)
    {
        if (text == null || index < 0 || index >= text.Length || text[index] != '[')
        {
            return false;
        }
        int close = text.IndexOf(']', index + 1);
        if (close < 0)
        {
            return false;
        }
        string symbol = text.Substring(index + 1, close - index - 1);
        switch (symbol)
        {
            case "b": bold = true; break;
            case "/b": bold = false; break;
            case "i": italic = true; break;
            case "/i": italic = false; break;
            case "u": underline = true; break;
            case "/u": underline = false; break;
            case "s": strike = true; break;
            case "/s": strike = false; break;
            case "c": uppercase = true; break;
            case "/c": uppercase = false; break;
            case "sub": sub = 1; break;
            case "sup": sub = 2; break;
            case "/sub":
            case "/sup":
                sub = 0;
                break;
            case "/url":
                break;
            case "-":
                if (colors != null && colors.size > 1)
                {
                    colors.RemoveAt(colors.size - 1);
                }
                break;
            default:
                if (symbol.StartsWith("url=", System.StringComparison.Ordinal))
                {
                    break;
                }
                Color color;
                if (!ParseColor(symbol, out color))
                {
                    return false;
                }
                if (colors != null)
                {
                    if (premultiply && color.a != 1f)
                    {
                        color = new Color(color.r * color.a, color.g * color.a, color.b * color.a, color.a);
                    }
                    colors.Add(color);
                }
                break;
        }
        index = close + 1;
        return true;
    }

    private static bool ParseColor(string symbol, out Color color)
    {
        color = Color.white;
        if (symbol.Length != 6 && symbol.Length != 8)
        {
            return false;
        }
        uint value;
        if (!uint.TryParse(symbol, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out value))
        {
            return false;
        }
        if (symbol.Length == 6)
        {
            value = (value << 8) | 0xFF;
        }
        color = new Color(((value >> 24) & 0xFF) / 255f, ((value >> 16) & 0xFF) / 255f, ((value >> 8) & 0xFF) / 255f, (value & 0xFF) / 255f);
        return true;
    }
}
