/*
 * Turns text into pinyin initials for search. Each non-ASCII character is encoded as GB2312. A
 * two-byte code is mapped to a letter by finding which range of the sorted s_areaCodes table
 * contains it. ASCII and any character outside the ranges are kept unchanged. Find then matches a
 * query against the result.
 */
using System;
using System.Text;

namespace WelneTro.Tree
{
    /// <summary>
    /// 拼音首字母查找: 汉字按 GB2312 一级字库 (按拼音排序) 的区位取首字母
    /// </summary>
    public static class ChineseSpellService
    {
        /// <summary>
        /// Bounds must stay ascending. Entry i and entry i+1 bound the range of s_letters[i], so
        /// this table needs exactly one more entry than s_letters.
        /// </summary>
        private static readonly int[] s_areaCodes = { 45217, 45253, 45761, 46318, 46826, 47010, 47297, 47614, 48119, 49062, 49324, 49896, 50371, 50614, 50622, 50906, 51387, 51446, 52218, 52698, 52980, 53689, 54481, 55290 };
        /// <summary>
        /// 23 letters, which pairs with the 24 bounds of s_areaCodes.
        /// </summary>
        private const string s_letters = "abcdefghjklmnopqrstwxyz";
        /// <summary>
        /// Created on first use by GetFirstLetter.
        /// </summary>
        private static Encoding s_gb2312;

        /// <summary>
        /// text 的拼音首字母中是否含有 spell (不分大小写)
        /// </summary>
        public static bool Find(string text, string spell)
        {
            // A null or empty text or query never matches.
            if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(spell))
            {
                return false;
            }
            // Ordinal and case-insensitive, so the query "AB" matches initials "ab". ASCII
            // characters of the text take part in the match as they are.
            return GetSpell(text).IndexOf(spell, StringComparison.OrdinalIgnoreCase) != -1;
        }

        /// <summary>
        /// 每个汉字换成其拼音首字母, 其他字符不变
        /// </summary>
        public static string GetSpell(string text)
        {
            // Same length as the input, since every character becomes exactly one character.
            StringBuilder spell = new StringBuilder(text.Length);
            foreach (char c in text)
            {
                // Characters below 0x80 are copied directly without encoding.
                spell.Append(c < 0x80 ? c : GetFirstLetter(c));
            }
            return spell.ToString();
        }

        private static char GetFirstLetter(char c)
        {
            if (s_gb2312 == null)
            {
                // GB2312 comes from the code-pages provider, which must be registered before
                // Encoding.GetEncoding can find it.
                Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
                s_gb2312 = Encoding.GetEncoding("GB2312");
            }
            byte[] bytes = s_gb2312.GetBytes(c.ToString());
            // Only a two-byte result can be a Chinese character. A character GB2312 cannot encode
            // gives a single replacement byte and falls through to keep the original character.
            if (bytes.Length == 2)
            {
                // Big-endian code, for example bytes 193 and 35 give 193*256+35 = 49443.
                int code = bytes[0] * 256 + bytes[1];
                // The upper bound uses index i+1, so the loop stops at s_letters.Length to stay
                // inside s_areaCodes. A code below the first bound or at or above the last matches
                // no range.
                for (int i = 0; i < s_letters.Length; i++)
                {
                    if (code >= s_areaCodes[i] && code < s_areaCodes[i + 1])
                    {
                        return s_letters[i];
                    }
                }
            }
            return c;
        }
    }
}
