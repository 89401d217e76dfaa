/*
 * String helpers that compare case-insensitively and title-case text with a fixed en-US culture.
 */
using System.Globalization;

namespace BraveNor.Utilities.Extension
{
    public static class StringExtension
    {
        public static string TrimStartEnd(this string MainString, string StartString, string EndString)
        {
            // Each affix is removed at most once and is matched ignoring case.
            // TrimStartEnd("[abc]", "[", "]") gives "abc", and a null argument throws on Length.
            if (MainString.Length > 0 && StartString.Length > 0)
            {
                if ((MainString.Length >= StartString.Length) && (string.Compare(MainString.Substring(0, StartString.Length), StartString, true) == 0))
                {
                    MainString = MainString.Substring(StartString.Length);
                }
            }

            // The end is checked after the start has been removed. With "ab", start "ab" and end
            // "b", the string is already empty, so nothing more is cut.
            if (MainString.Length > 0 && EndString.Length > 0)
            {
                if ((MainString.Length >= EndString.Length) && (string.Compare(MainString.Substring(MainString.Length - EndString.Length), EndString, true) == 0))
                {
                    MainString = MainString.Substring(0, MainString.Length - EndString.Length);
                }
            }

            return MainString;
        }

        public static bool EqualsIgnoreCase(this string MainString, string AnotherString)
        {
            // The comparison ignores case under the current culture, and two null strings count as
            // equal.
            if (string.Compare(MainString, AnotherString, true) != 0)
                return false;

            return true;

        }

        /// <summary>
        /// A single shared TextInfo with user culture overrides turned off, so the result does not
        /// depend on the machine's settings.
        /// </summary>
        public static TextInfo txtInfo = new CultureInfo("en-US", false).TextInfo;

        public static string ToTitleCase(this string MainString)
        {
            // Words written entirely in capitals are left unchanged, so "NASA rocket" becomes
            // "NASA Rocket".
            return txtInfo.ToTitleCase(MainString);
        }
    }
}
