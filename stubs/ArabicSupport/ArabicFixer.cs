// Stand-in for ArabicSupport's ArabicFixer, which prepares Arabic text for a text renderer that
// neither joins letters nor lays out right-to-left text. Not that package's code: written from
// what the game calls, with the letter table taken from the Unicode Character Database (the
// compatibility decompositions of Arabic Presentation Forms-B, U+FE80 to U+FEFC).
//
// The game hands it its Arabic labels, Arabic letters and spaces: each letter is replaced by its
// isolated, final, initial or medial form, chosen by whether the letters next to it join it, lam
// followed by an alef becomes a lam-alef ligature, and the label is reversed into left-to-right
// display order.
using System;
using System.Collections.Generic;
using System.Text;

namespace ArabicSupport
{
    public static class ArabicFixer
    {
        private const char Lam = '\u0644';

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

        /// <summary>Returns the text with its Arabic letters joined, in left-to-right display order.</summary>
        public static string Fix(string str)
        {
            char[] display = Shape(str).ToCharArray();
            Array.Reverse(display);
            return new string(display);
        }

        /// <summary>Whether c joins to the letter after it (the left side, in Arabic script).</summary>
        private static bool JoinsForward(char c)
        {
            return forms.TryGetValue(c, out char[] f) && f[2] != '\0';
        }

        /// <summary>Whether c joins to the letter before it (the right side, in Arabic script).</summary>
        private static bool JoinsBackward(char c)
        {
            return forms.TryGetValue(c, out char[] f) && f[1] != '\0';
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
                bool joinsPrev = i > 0 && JoinsForward(s[i - 1]) && JoinsBackward(c);
                bool hasNext = i + 1 < s.Length;
                if (c == Lam && hasNext && lamAlef.TryGetValue(s[i + 1], out char[] ligature))
                {
                    sb.Append(joinsPrev ? ligature[1] : ligature[0]);
                    i++;
                    continue;
                }
                bool joinsNext = hasNext && JoinsForward(c) && JoinsBackward(s[i + 1]);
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
    }
}
