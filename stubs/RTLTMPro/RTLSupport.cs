// Stand-in for RTLTMPro's text fixer: Arabic letters get their joined (presentation) forms and left-to-right runs are pre-reversed, so the caller's final reversal reads right to left.
using System.Collections.Generic;
using System.Text;

namespace RTLTMPro
{
    public class FastStringBuilder
    {
        readonly StringBuilder builder;

        public FastStringBuilder(int capacity)
        {
            builder = new StringBuilder(capacity);
        }

        public int Length => builder.Length;

        public void Append(char ch) => builder.Append(ch);

        public void Reverse()
        {
            var chars = builder.ToString().ToCharArray();
            System.Array.Reverse(chars);
            builder.Clear().Append(chars);
        }

        public override string ToString() => builder.ToString();
    }

    public static class RTLSupport
    {
        // Letter -> isolated presentation form; dual-joining letters also have final (+1), initial (+2) and medial (+3), right-joining ones only final.
        static readonly Dictionary<char, (char isolated, bool dual)> Forms = new Dictionary<char, (char, bool)>
        {
            { '\u0622', ('\uFE81', false) }, { '\u0623', ('\uFE83', false) }, { '\u0624', ('\uFE85', false) }, { '\u0625', ('\uFE87', false) },
            { '\u0626', ('\uFE89', true) }, { '\u0627', ('\uFE8D', false) }, { '\u0628', ('\uFE8F', true) }, { '\u0629', ('\uFE93', false) },
            { '\u062A', ('\uFE95', true) }, { '\u062B', ('\uFE99', true) }, { '\u062C', ('\uFE9D', true) }, { '\u062D', ('\uFEA1', true) },
            { '\u062E', ('\uFEA5', true) }, { '\u062F', ('\uFEA9', false) }, { '\u0630', ('\uFEAB', false) }, { '\u0631', ('\uFEAD', false) },
            { '\u0632', ('\uFEAF', false) }, { '\u0633', ('\uFEB1', true) }, { '\u0634', ('\uFEB5', true) }, { '\u0635', ('\uFEB9', true) },
            { '\u0636', ('\uFEBD', true) }, { '\u0637', ('\uFEC1', true) }, { '\u0638', ('\uFEC5', true) }, { '\u0639', ('\uFEC9', true) },
            { '\u063A', ('\uFECD', true) }, { '\u0641', ('\uFED1', true) }, { '\u0642', ('\uFED5', true) }, { '\u0643', ('\uFED9', true) },
            { '\u0644', ('\uFEDD', true) }, { '\u0645', ('\uFEE1', true) }, { '\u0646', ('\uFEE5', true) }, { '\u0647', ('\uFEE9', true) },
            { '\u0648', ('\uFEED', false) }, { '\u0649', ('\uFEEF', false) }, { '\u064A', ('\uFEF1', true) },
        };

        // Lam followed by one of these alefs becomes one ligature (isolated form; final is +1).
        static readonly Dictionary<char, char> LamAlef = new Dictionary<char, char>
        {
            { '\u0622', '\uFEF5' }, { '\u0623', '\uFEF7' }, { '\u0625', '\uFEF9' }, { '\u0627', '\uFEFB' },
        };

        const char Lam = '\u0644';
        const char Tatweel = '\u0640';

        static bool IsTransparent(char c) => c >= '\u064B' && c <= '\u065F';

        static bool JoinsForward(char c) => c == Tatweel || (Forms.TryGetValue(c, out var f) && f.dual);

        static bool JoinsBackward(char c) => c == Tatweel || Forms.ContainsKey(c);

        static bool IsLeftToRight(char c) => c < 128 && char.IsLetterOrDigit(c);

        static char Neighbour(string input, int from, int step)
        {
            for (var i = from + step; i >= 0 && i < input.Length; i += step)
                if (!IsTransparent(input[i])) return input[i];
            return '\0';
        }

        /// <summary>
        /// RTLTMPro's FixRTL also takes Farsi, rich-text-tag and number options, but this stub
        /// shapes only the Arabic letters in its table and treats tags like any other characters.
        /// </summary>
        public static void FixRTL(string input, FastStringBuilder output)
        {
            var run = new List<char>();
            for (var i = 0; i < input.Length; i++)
            {
                var c = input[i];
                if (IsLeftToRight(c) || (run.Count > 0 && c == '.' && i + 1 < input.Length && char.IsDigit(input[i + 1])))
                {
                    run.Add(c);
                    continue;
                }
                Flush(run, output);

                if (!Forms.TryGetValue(c, out var form))
                {
                    output.Append(c);
                    continue;
                }
                var joinPrev = JoinsForward(Neighbour(input, i, -1));
                var next = Neighbour(input, i, 1);
                if (c == Lam && LamAlef.TryGetValue(next, out var ligature))
                {
                    output.Append((char)(ligature + (joinPrev ? 1 : 0)));
                    i = input.IndexOf(next, i + 1);
                    continue;
                }
                var joinNext = form.dual && JoinsBackward(next);
                var offset = joinPrev && joinNext ? 3 : joinNext ? 2 : joinPrev ? 1 : 0;
                output.Append((char)(form.isolated + offset));
            }
            Flush(run, output);
        }

        static void Flush(List<char> run, FastStringBuilder output)
        {
            for (var i = run.Count - 1; i >= 0; i--) output.Append(run[i]);
            run.Clear();
        }
    }
}
