// Stand-in for the Persian text plug-in (Fa): joins Persian/Arabic letters into their presentation
// forms and puts the text in visual order for a left-to-right renderer.
using System;
using System.Collections.Generic;
using System.Text;

public static class Fa
{
    // letter -> isolated, final, initial, medial (0 where the letter has no such form)
    private static readonly Dictionary<char, int[]> forms = new Dictionary<char, int[]>();
    private static readonly Dictionary<char, int[]> lamAlef = new Dictionary<char, int[]>
    {
        { '\u0622', new[] { 0xFEF5, 0xFEF6 } }, { '\u0623', new[] { 0xFEF7, 0xFEF8 } },
        { '\u0625', new[] { 0xFEF9, 0xFEFA } }, { '\u0627', new[] { 0xFEFB, 0xFEFC } },
    };
    private const string mirrored = "()[]{}<>«»";

    static Fa()
    {
        // Presentation Forms-B: letter, first glyph, number of forms (1 none, 2 right only, 4 dual)
        object[] b =
        {
            '\u0621', 0xFE80, 1, '\u0622', 0xFE81, 2, '\u0623', 0xFE83, 2, '\u0624', 0xFE85, 2,
            '\u0625', 0xFE87, 2, '\u0626', 0xFE89, 4, '\u0627', 0xFE8D, 2, '\u0628', 0xFE8F, 4,
            '\u0629', 0xFE93, 2, '\u062A', 0xFE95, 4, '\u062B', 0xFE99, 4, '\u062C', 0xFE9D, 4,
            '\u062D', 0xFEA1, 4, '\u062E', 0xFEA5, 4, '\u062F', 0xFEA9, 2, '\u0630', 0xFEAB, 2,
            '\u0631', 0xFEAD, 2, '\u0632', 0xFEAF, 2, '\u0633', 0xFEB1, 4, '\u0634', 0xFEB5, 4,
            '\u0635', 0xFEB9, 4, '\u0636', 0xFEBD, 4, '\u0637', 0xFEC1, 4, '\u0638', 0xFEC5, 4,
            '\u0639', 0xFEC9, 4, '\u063A', 0xFECD, 4, '\u0641', 0xFED1, 4, '\u0642', 0xFED5, 4,
            '\u0643', 0xFED9, 4, '\u0644', 0xFEDD, 4, '\u0645', 0xFEE1, 4, '\u0646', 0xFEE5, 4,
            '\u0647', 0xFEE9, 4, '\u0648', 0xFEED, 2, '\u0649', 0xFEEF, 2, '\u064A', 0xFEF1, 4,
            // Persian letters, Presentation Forms-A: پ چ ژ ک گ ی ۀ
            '\u067E', 0xFB56, 4, '\u0686', 0xFB7A, 4, '\u0698', 0xFB8A, 2, '\u06A9', 0xFB8E, 4,
            '\u06AF', 0xFB92, 4, '\u06CC', 0xFBFC, 4, '\u06C0', 0xFBA4, 2,
        };
        for (int i = 0; i < b.Length; i += 3)
        {
            int first = (int)b[i + 1], count = (int)b[i + 2];
            var f = new int[4];
            for (int k = 0; k < 4; k++)
                f[k] = k < count ? first + k : 0;
            forms[(char)b[i]] = f;
        }
        forms['\u0640'] = new[] { 0x0640, 0x0640, 0x0640, 0x0640 }; // tatweel joins both ways
    }

    private static bool IsLetter(char c) => forms.ContainsKey(c);
    private static bool JoinsNext(char c) => forms.TryGetValue(c, out var f) && f[2] != 0;
    private static bool JoinsPrevious(char c) => forms.TryGetValue(c, out var f) && f[1] != 0;
    private static bool IsMark(char c) => c >= '\u064B' && c <= '\u0652' || c == '\u0670';
    private static bool IsLtr(char c) => char.IsDigit(c) || c < 0x0590 && char.IsLetter(c);
    private static bool IsRtl(char c) => c >= 0x0590 && c <= 0x08FF || c >= 0xFB1D && c <= 0xFEFC;

    public static string faConvert(this string text)
    {
        if (text == null)
            return null;
        bool any = false;
        foreach (char c in text)
            any |= IsLetter(c);
        if (!any)
            return text;
        return Reorder(Join(text));
    }

    public static string faConvertLine(string text)
    {
        if (text == null)
            return null;
        string[] lines = text.Split('\n');
        for (int i = 0; i < lines.Length; i++)
        {
            string line = lines[i];
            bool cr = line.EndsWith("\r");
            if (cr)
                line = line.Substring(0, line.Length - 1);
            lines[i] = faConvert(line) + (cr ? "\r" : "");
        }
        return string.Join("\n", lines);
    }

    // Logical order in, logical order out, each letter replaced by its joined glyph.
    private static string Join(string s)
    {
        var sb = new StringBuilder(s.Length);
        for (int i = 0; i < s.Length; i++)
        {
            char c = s[i];
            if (c == '\u200C')
                continue;
            if (!IsLetter(c))
            {
                sb.Append(c);
                continue;
            }
            char prev = Neighbour(s, i, -1), next = Neighbour(s, i, +1);
            bool fromPrev = JoinsNext(prev);
            int nextIndex = Next(s, i);
            if (c == '\u0644' && nextIndex >= 0 && lamAlef.TryGetValue(s[nextIndex], out var lig))
            {
                sb.Append((char)lig[fromPrev ? 1 : 0]);
                for (int k = i + 1; k < nextIndex; k++)
                    sb.Append(s[k]);
                i = nextIndex;
                continue;
            }
            int[] f = forms[c];
            bool toNext = f[2] != 0 && JoinsPrevious(next);
            fromPrev &= f[1] != 0;
            int form = fromPrev ? (toNext ? 3 : 1) : (toNext ? 2 : 0);
            sb.Append((char)f[form]);
        }
        return sb.ToString();
    }

    private static int Next(string s, int i)
    {
        for (int k = i + 1; k < s.Length; k++)
            if (!IsMark(s[k]))
                return k;
        return -1;
    }

    private static char Neighbour(string s, int i, int step)
    {
        for (int k = i + step; k >= 0 && k < s.Length; k += step)
            if (!IsMark(s[k]))
                return s[k];
        return '\0';
    }

    // Reverses the text; runs of digits and Latin letters (with what lies between them) keep their order.
    private static string Reorder(string s)
    {
        var parts = new List<string>();
        for (int i = 0; i < s.Length; i++)
        {
            char c = s[i];
            if (IsLtr(c))
            {
                int end = i;
                for (int k = i + 1; k < s.Length && (IsLtr(s[k]) || !IsRtl(s[k])); k++)
                    if (IsLtr(s[k]))
                        end = k;
                parts.Add(s.Substring(i, end - i + 1));
                i = end;
            }
            else
            {
                int m = mirrored.IndexOf(c);
                parts.Add(m < 0 ? c.ToString() : mirrored[m ^ 1].ToString());
            }
        }
        parts.Reverse();
        return string.Concat(parts);
    }
}
