// Stand-in for ArabicSupport's ArabicFixer, which prepares Arabic text for a text renderer that
// neither joins letters nor lays out right-to-left text. Not that package's code: written from
// what the game calls, with the letter table taken from the Unicode Character Database (the
// compatibility decompositions of Arabic Presentation Forms-B, U+FE80 to U+FEFC).
//
// Fix does two things to each line:
//  1. Shaping: each Arabic letter is replaced by its isolated, final, initial or medial form,
//     chosen by whether the letters next to it join it (harakat and other marks are skipped when
//     looking for neighbours), and lam followed by an alef becomes a lam-alef ligature.
//  2. Ordering: the line is put in left-to-right display order with a small version of the
//     Unicode bidirectional algorithm (UAX #9; one paragraph per line, no explicit embeddings).
//     A line whose first strong letter is Arabic reads right to left; Arabic runs are reversed,
//     while digits and Latin text keep their own left-to-right order; brackets inside reversed
//     runs are mirrored; a mark stays after the letter it sits on.
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace ArabicSupport
{
    public static class ArabicFixer
    {
        private const char Lam = '\u0644';
        private const char Tatweel = '\u0640';
        private const char ZeroWidthNonJoiner = '\u200C';
        private const char ZeroWidthJoiner = '\u200D';
        private const char LeftToRightMark = '\u200E';
        private const char RightToLeftMark = '\u200F';
        private const char ByteOrderMark = '\uFEFF';

        // From UnicodeData.txt: each letter with its <isolated>, <final>, <initial> and <medial>
        // presentation forms ('\0' where the letter has none). A letter with initial and medial
        // forms joins on both sides; one with only isolated and final forms joins only to the
        // letter before it; hamza joins neither.
        private static readonly char[,] LetterForms =
        {
            //  letter,   isolated, final,    initial,  medial
            { '\u0621', '\uFE80', '\0',     '\0',     '\0'     }, // hamza
            { '\u0622', '\uFE81', '\uFE82', '\0',     '\0'     }, // alef with madda above
            { '\u0623', '\uFE83', '\uFE84', '\0',     '\0'     }, // alef with hamza above
            { '\u0624', '\uFE85', '\uFE86', '\0',     '\0'     }, // waw with hamza above
            { '\u0625', '\uFE87', '\uFE88', '\0',     '\0'     }, // alef with hamza below
            { '\u0626', '\uFE89', '\uFE8A', '\uFE8B', '\uFE8C' }, // yeh with hamza above
            { '\u0627', '\uFE8D', '\uFE8E', '\0',     '\0'     }, // alef
            { '\u0628', '\uFE8F', '\uFE90', '\uFE91', '\uFE92' }, // beh
            { '\u0629', '\uFE93', '\uFE94', '\0',     '\0'     }, // teh marbuta
            { '\u062A', '\uFE95', '\uFE96', '\uFE97', '\uFE98' }, // teh
            { '\u062B', '\uFE99', '\uFE9A', '\uFE9B', '\uFE9C' }, // theh
            { '\u062C', '\uFE9D', '\uFE9E', '\uFE9F', '\uFEA0' }, // jeem
            { '\u062D', '\uFEA1', '\uFEA2', '\uFEA3', '\uFEA4' }, // hah
            { '\u062E', '\uFEA5', '\uFEA6', '\uFEA7', '\uFEA8' }, // khah
            { '\u062F', '\uFEA9', '\uFEAA', '\0',     '\0'     }, // dal
            { '\u0630', '\uFEAB', '\uFEAC', '\0',     '\0'     }, // thal
            { '\u0631', '\uFEAD', '\uFEAE', '\0',     '\0'     }, // reh
            { '\u0632', '\uFEAF', '\uFEB0', '\0',     '\0'     }, // zain
            { '\u0633', '\uFEB1', '\uFEB2', '\uFEB3', '\uFEB4' }, // seen
            { '\u0634', '\uFEB5', '\uFEB6', '\uFEB7', '\uFEB8' }, // sheen
            { '\u0635', '\uFEB9', '\uFEBA', '\uFEBB', '\uFEBC' }, // sad
            { '\u0636', '\uFEBD', '\uFEBE', '\uFEBF', '\uFEC0' }, // dad
            { '\u0637', '\uFEC1', '\uFEC2', '\uFEC3', '\uFEC4' }, // tah
            { '\u0638', '\uFEC5', '\uFEC6', '\uFEC7', '\uFEC8' }, // zah
            { '\u0639', '\uFEC9', '\uFECA', '\uFECB', '\uFECC' }, // ain
            { '\u063A', '\uFECD', '\uFECE', '\uFECF', '\uFED0' }, // ghain
            { '\u0641', '\uFED1', '\uFED2', '\uFED3', '\uFED4' }, // feh
            { '\u0642', '\uFED5', '\uFED6', '\uFED7', '\uFED8' }, // qaf
            { '\u0643', '\uFED9', '\uFEDA', '\uFEDB', '\uFEDC' }, // kaf
            { '\u0644', '\uFEDD', '\uFEDE', '\uFEDF', '\uFEE0' }, // lam
            { '\u0645', '\uFEE1', '\uFEE2', '\uFEE3', '\uFEE4' }, // meem
            { '\u0646', '\uFEE5', '\uFEE6', '\uFEE7', '\uFEE8' }, // noon
            { '\u0647', '\uFEE9', '\uFEEA', '\uFEEB', '\uFEEC' }, // heh
            { '\u0648', '\uFEED', '\uFEEE', '\0',     '\0'     }, // waw
            { '\u0649', '\uFEEF', '\uFEF0', '\0',     '\0'     }, // alef maksura
            { '\u064A', '\uFEF1', '\uFEF2', '\uFEF3', '\uFEF4' }, // yeh
        };

        // From UnicodeData.txt: the lam-alef ligatures, keyed by the alef; <isolated>, <final>.
        // A ligature joins only to the letter before it, like the alef it ends with.
        private static readonly char[,] LamAlefForms =
        {
            //  alef,     isolated, final
            { '\u0622', '\uFEF5', '\uFEF6' }, // lam with alef with madda above
            { '\u0623', '\uFEF7', '\uFEF8' }, // lam with alef with hamza above
            { '\u0625', '\uFEF9', '\uFEFA' }, // lam with alef with hamza below
            { '\u0627', '\uFEFB', '\uFEFC' }, // lam with alef
        };

        private static readonly Dictionary<char, char[]> forms = new Dictionary<char, char[]>();
        private static readonly Dictionary<char, char[]> lamAlef = new Dictionary<char, char[]>();

        private static readonly Dictionary<char, char> mirrored = new Dictionary<char, char>
        {
            { '(', ')' }, { ')', '(' }, { '[', ']' }, { ']', '[' }, { '{', '}' }, { '}', '{' },
            { '<', '>' }, { '>', '<' }, { '\u00AB', '\u00BB' }, { '\u00BB', '\u00AB' }
        };

        static ArabicFixer()
        {
            for (int i = 0; i < LetterForms.GetLength(0); i++)
            {
                forms[LetterForms[i, 0]] = new char[] { LetterForms[i, 1], LetterForms[i, 2], LetterForms[i, 3], LetterForms[i, 4] };
            }
            for (int i = 0; i < LamAlefForms.GetLength(0); i++)
            {
                lamAlef[LamAlefForms[i, 0]] = new char[] { LamAlefForms[i, 1], LamAlefForms[i, 2] };
            }
        }

        /// <summary>Returns the text with Arabic letters joined and each line in left-to-right display order.</summary>
        public static string Fix(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                return str;
            }
            string[] lines = str.Split('\n');
            for (int i = 0; i < lines.Length; i++)
            {
                string line = lines[i];
                bool carriageReturn = line.EndsWith("\r");
                if (carriageReturn)
                {
                    line = line.Substring(0, line.Length - 1);
                }
                lines[i] = Reorder(Shape(line)) + (carriageReturn ? "\r" : "");
            }
            return string.Join("\n", lines);
        }

        // ---- Shaping ----

        private static bool IsTransparent(char c)
        {
            UnicodeCategory cat = CharUnicodeInfo.GetUnicodeCategory(c);
            return cat == UnicodeCategory.NonSpacingMark || cat == UnicodeCategory.EnclosingMark;
        }

        private static bool IsJoinCausing(char c)
        {
            return c == Tatweel || c == ZeroWidthJoiner;
        }

        /// <summary>Whether c joins to the character after it (the left side, in Arabic script).</summary>
        private static bool JoinsForward(char c)
        {
            return IsJoinCausing(c) || (forms.TryGetValue(c, out char[] f) && f[2] != '\0');
        }

        /// <summary>Whether c joins to the character before it (the right side, in Arabic script).</summary>
        private static bool JoinsBackward(char c)
        {
            return IsJoinCausing(c) || (forms.TryGetValue(c, out char[] f) && f[1] != '\0');
        }

        private static int Neighbour(string s, int i, int step)
        {
            for (int j = i + step; j >= 0 && j < s.Length; j += step)
            {
                if (!IsTransparent(s[j]))
                {
                    return j;
                }
            }
            return -1;
        }

        private static string Shape(string s)
        {
            StringBuilder sb = new StringBuilder(s.Length);
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (!forms.TryGetValue(c, out char[] f))
                {
                    sb.Append(c);
                    continue;
                }
                int prev = Neighbour(s, i, -1);
                int next = Neighbour(s, i, 1);
                bool joinsPrev = prev >= 0 && JoinsForward(s[prev]) && JoinsBackward(c);
                if (c == Lam && next >= 0 && lamAlef.TryGetValue(s[next], out char[] ligature))
                {
                    sb.Append(joinsPrev ? ligature[1] : ligature[0]);
                    // Marks on the lam stay; the alef is taken into the ligature.
                    sb.Append(s, i + 1, next - i - 1);
                    i = next;
                    continue;
                }
                bool joinsNext = next >= 0 && JoinsForward(c) && JoinsBackward(s[next]);
                char shaped;
                if (joinsPrev && joinsNext)
                {
                    shaped = f[3];
                }
                else if (joinsPrev)
                {
                    shaped = f[1];
                }
                else if (joinsNext)
                {
                    shaped = f[2];
                }
                else
                {
                    shaped = f[0];
                }
                sb.Append(shaped);
            }
            return sb.ToString();
        }

        // ---- Ordering ----

        private enum Bidi
        {
            L,   // left-to-right letter
            R,   // right-to-left letter (Hebrew)
            AL,  // Arabic letter
            EN,  // European digit
            AN,  // Arabic-Indic digit
            ES,  // plus and minus
            ET,  // currency, percent and similar
            CS,  // comma, full stop, colon, slash, no-break space
            WS,  // white space
            ON   // anything else
        }

        private static bool IsArabicScript(char c)
        {
            return (c >= '\u0600' && c <= '\u07BF') || (c >= '\u0860' && c <= '\u08FF')
                || (c >= '\uFB50' && c <= '\uFDFF') || (c >= '\uFE70' && c <= '\uFEFE');
        }

        private static Bidi Classify(string s, int i)
        {
            char c = s[i];
            if (c >= '0' && c <= '9')
            {
                return Bidi.EN;
            }
            if ((c >= '\u0660' && c <= '\u0669') || c == '\u066B' || c == '\u066C')
            {
                return Bidi.AN;
            }
            if (c >= '\u06F0' && c <= '\u06F9')
            {
                return Bidi.EN;
            }
            switch (c)
            {
                case '+':
                case '-':
                case '\u2212':
                    return Bidi.ES;
                case '#':
                case '$':
                case '%':
                case '\u00A2':
                case '\u00A3':
                case '\u00A5':
                case '\u00B0':
                case '\u066A':
                case '\u20AC':
                    return Bidi.ET;
                case ',':
                case '.':
                case ':':
                case '/':
                case '\u00A0':
                case '\u060C':
                    return Bidi.CS;
                case LeftToRightMark:
                    return Bidi.L;
                case RightToLeftMark:
                    return Bidi.R;
            }
            if (c >= '\u0590' && c <= '\u05FF')
            {
                return Bidi.R;
            }
            if (IsArabicScript(c))
            {
                return Bidi.AL;
            }
            if (char.IsWhiteSpace(c))
            {
                return Bidi.WS;
            }
            if (char.IsLetterOrDigit(s, i))
            {
                return Bidi.L;
            }
            return Bidi.ON;
        }

        private static bool IsStrong(Bidi t)
        {
            return t == Bidi.L || t == Bidi.R || t == Bidi.AL;
        }

        private static string Reorder(string s)
        {
            // Clusters: a character with the marks and low surrogates that follow it, kept together.
            List<int> starts = new List<int>();
            List<Bidi> types = new List<Bidi>();
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c == ZeroWidthJoiner || c == ZeroWidthNonJoiner || c == ByteOrderMark)
                {
                    continue;
                }
                if (starts.Count > 0 && (IsTransparent(c) || char.IsLowSurrogate(c)))
                {
                    continue;
                }
                starts.Add(i);
                types.Add(IsTransparent(c) ? Bidi.ON : Classify(s, i));
            }
            int n = starts.Count;
            if (n == 0)
            {
                return "";
            }

            // P2, P3: the paragraph direction comes from the first strong letter.
            bool rtl = false;
            foreach (Bidi t in types)
            {
                if (IsStrong(t))
                {
                    rtl = t != Bidi.L;
                    break;
                }
            }
            Bidi sos = rtl ? Bidi.R : Bidi.L;

            // W2, W3: digits after an Arabic letter are Arabic numbers; Arabic letters count as R.
            Bidi lastStrong = sos;
            for (int i = 0; i < n; i++)
            {
                if (IsStrong(types[i]))
                {
                    lastStrong = types[i];
                }
                else if (types[i] == Bidi.EN && lastStrong == Bidi.AL)
                {
                    types[i] = Bidi.AN;
                }
            }
            for (int i = 0; i < n; i++)
            {
                if (types[i] == Bidi.AL)
                {
                    types[i] = Bidi.R;
                }
            }

            // W4: one separator between two numbers of the same kind joins them.
            for (int i = 1; i < n - 1; i++)
            {
                Bidi before = types[i - 1], after = types[i + 1];
                if (types[i] == Bidi.ES && before == Bidi.EN && after == Bidi.EN)
                {
                    types[i] = Bidi.EN;
                }
                else if (types[i] == Bidi.CS && before == after && (before == Bidi.EN || before == Bidi.AN))
                {
                    types[i] = before;
                }
            }

            // W5: terminators next to European digits belong to the number.
            for (int i = 0; i < n; i++)
            {
                if (types[i] != Bidi.ET)
                {
                    continue;
                }
                int end = i;
                while (end < n && types[end] == Bidi.ET)
                {
                    end++;
                }
                bool touchesNumber = (i > 0 && types[i - 1] == Bidi.EN) || (end < n && types[end] == Bidi.EN);
                for (int j = i; j < end; j++)
                {
                    types[j] = touchesNumber ? Bidi.EN : Bidi.ON;
                }
                i = end - 1;
            }

            // W6: leftover separators are neutral. W7: European digits in left-to-right text are L.
            lastStrong = sos;
            for (int i = 0; i < n; i++)
            {
                if (types[i] == Bidi.ES || types[i] == Bidi.CS)
                {
                    types[i] = Bidi.ON;
                }
                if (types[i] == Bidi.L || types[i] == Bidi.R)
                {
                    lastStrong = types[i];
                }
                else if (types[i] == Bidi.EN && lastStrong == Bidi.L)
                {
                    types[i] = Bidi.L;
                }
            }

            // N1, N2: neutrals between text of one direction take it (numbers count as R),
            // otherwise the paragraph's direction.
            for (int i = 0; i < n; i++)
            {
                if (types[i] != Bidi.WS && types[i] != Bidi.ON)
                {
                    continue;
                }
                int end = i;
                while (end < n && (types[end] == Bidi.WS || types[end] == Bidi.ON))
                {
                    end++;
                }
                Bidi before = i == 0 ? sos : Direction(types[i - 1]);
                Bidi after = end == n ? sos : Direction(types[end]);
                Bidi resolved = before == after ? before : sos;
                for (int j = i; j < end; j++)
                {
                    types[j] = resolved;
                }
                i = end - 1;
            }

            // I1, I2: embedding levels.
            int baseLevel = rtl ? 1 : 0;
            int[] levels = new int[n];
            int maxLevel = baseLevel;
            for (int i = 0; i < n; i++)
            {
                Bidi t = types[i];
                int level;
                if (baseLevel == 0)
                {
                    level = t == Bidi.R ? 1 : (t == Bidi.EN || t == Bidi.AN) ? 2 : 0;
                }
                else
                {
                    level = t == Bidi.R ? 1 : 2;
                }
                levels[i] = level;
                maxLevel = System.Math.Max(maxLevel, level);
            }

            // L1: white space at the end of the line goes back to the paragraph level.
            for (int i = n - 1; i >= 0 && char.IsWhiteSpace(s[starts[i]]); i--)
            {
                levels[i] = baseLevel;
            }

            // L2: reverse every run at or above each level, from the highest down to the lowest odd level.
            int[] order = new int[n];
            for (int i = 0; i < n; i++)
            {
                order[i] = i;
            }
            int lowestOdd = baseLevel % 2 == 1 ? baseLevel : baseLevel + 1;
            for (int level = maxLevel; level >= lowestOdd; level--)
            {
                for (int i = 0; i < n; i++)
                {
                    if (levels[order[i]] < level)
                    {
                        continue;
                    }
                    int end = i;
                    while (end < n && levels[order[end]] >= level)
                    {
                        end++;
                    }
                    System.Array.Reverse(order, i, end - i);
                    i = end - 1;
                }
            }

            StringBuilder sb = new StringBuilder(s.Length);
            foreach (int k in order)
            {
                int start = starts[k];
                int stop = k + 1 < n ? starts[k + 1] : s.Length;
                for (int j = start; j < stop; j++)
                {
                    char c = s[j];
                    if (IsRemoved(c))
                    {
                        continue;
                    }
                    // L4: brackets in right-to-left text are drawn mirrored.
                    if (j == start && levels[k] % 2 == 1 && mirrored.TryGetValue(c, out char m))
                    {
                        c = m;
                    }
                    sb.Append(c);
                }
            }
            return sb.ToString();
        }

        /// <summary>Invisible format characters dropped from the output: they have done their work.</summary>
        private static bool IsRemoved(char c)
        {
            return c == ZeroWidthJoiner || c == ZeroWidthNonJoiner || c == ByteOrderMark
                || c == LeftToRightMark || c == RightToLeftMark;
        }

        private static Bidi Direction(Bidi t)
        {
            return t == Bidi.L ? Bidi.L : Bidi.R;
        }
    }
}
