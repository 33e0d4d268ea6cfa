// Stand-in for NGUI (UILabel), written from the project's callers.
using UnityEngine;

// Keeps its text. No font is loaded, so text is measured plainly: each character one font size
// high, a wide (CJK or Hangul) character one font size across and any other half of that; NGUI
// markup such as [b] or [ff0000] takes no room.
public class UILabel : UIWidget
{
    public enum Overflow
    {
        ShrinkContent,
    }

    [SerializeField] private string mText = "";
    [SerializeField] private Overflow mOverflow = Overflow.ShrinkContent;
    [SerializeField] private int mFontSize = 16;

    public string text
    {
        get { return mText; }
        set { mText = value ?? ""; }
    }

    public Overflow overflowMethod
    {
        get { return mOverflow; }
        set { mOverflow = value; }
    }

    // The size the text takes on one line per line break, without wrapping.
    public Vector2 printedSize
    {
        get
        {
            float widest = 0f;
            float line = 0f;
            int lines = 1;
            for (int i = 0; i < mText.Length; )
            {
                int next = i;
                if (mText[i] == '[' && NGUIText.ParseSymbol(mText, ref next))
                {
                    i = next;
                    continue;
                }
                char c = mText[i++];
                if (c == '\n')
                {
                    widest = Mathf.Max(widest, line);
                    line = 0f;
                    lines++;
                    continue;
                }
                line += CharWidth(c);
            }
            widest = Mathf.Max(widest, line);
            return new Vector2(widest, mText.Length == 0 ? 0f : lines * mFontSize);
        }
    }

    // Fits as much of text as the label's width and height hold, breaking lines at the width and at
    // line breaks. finalText is the part that fits and offset where the rest of text begins; the
    // result is true when all of text fits. A line break that ends a full page stays on that page
    // when keepCharCount is true (so finalText and the rest together hold every character) and is
    // dropped otherwise. At least one character always fits.
    public bool Wrap(string text, out string finalText, bool keepCharCount, out int offset)
    {
        if (string.IsNullOrEmpty(text))
        {
            finalText = "";
            offset = 0;
            return true;
        }
        int maxLines = Mathf.Max(1, height / Mathf.Max(1, mFontSize));
        float maxWidth = width;
        int line = 1;
        float lineWidth = 0f;
        int i = 0;
        while (i < text.Length)
        {
            int next = i;
            if (text[i] == '[' && NGUIText.ParseSymbol(text, ref next))
            {
                i = next;
                continue;
            }
            char c = text[i];
            if (c == '\n')
            {
                if (line + 1 > maxLines)
                {
                    finalText = keepCharCount ? text.Substring(0, i + 1) : text.Substring(0, i);
                    offset = i + 1;
                    return offset >= text.Length;
                }
                line++;
                lineWidth = 0f;
                i++;
                continue;
            }
            float w = CharWidth(c);
            if (lineWidth > 0f && lineWidth + w > maxWidth)
            {
                if (line + 1 > maxLines)
                {
                    break;
                }
                line++;
                lineWidth = 0f;
            }
            lineWidth += w;
            i++;
        }
        finalText = text.Substring(0, i);
        offset = i;
        return i >= text.Length;
    }

    private float CharWidth(char c)
    {
        return c >= '\u1100' ? mFontSize : mFontSize * 0.5f;
    }
}
