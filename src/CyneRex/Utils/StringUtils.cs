/*
 * Converts ASCII text to full-width characters, one char at a time.
 */
using System.Linq;

namespace CyneRex.Utils
{
    public static class StringUtils
    {
        /// <summary>
        /// 半角英数記号を全角に変換する ("2" gives "２"); other characters stay.
        /// </summary>
        public static string ConvertToFullWidth(string text)
        {
            // Space maps to U+3000 and '!'..'~' add 0xFEE0, so 'A' (0x41) becomes 0xFF21.
            return new string(text.Select(c => c == ' ' ? '\u3000' : c >= '!' && c <= '~' ? (char)(c + 0xFEE0) : c).ToArray());
        }
    }
}
