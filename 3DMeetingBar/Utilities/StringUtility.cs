/*
 * String checks and conversions: regex validators for phone numbers of four regions and for
 * passwords, an http/https url test, and GetFirstLetter, which groups names by their initial.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;

namespace _3DMeetingBar.Utilities
{
    internal static class StringUtility
    {
        /// <summary>
        /// 大陆手机号
        /// </summary>
        public static bool CheckMobile(string mobile)
        {
            // Exactly 11 digits: a 1, then a digit from 3 to 9, then nine more digits; null gives
            // false.
            return mobile != null && Regex.IsMatch(mobile, @"^1[3-9]\d{9}$");
        }

        /// <summary>
        /// 香港手机号
        /// </summary>
        public static bool isHKPhoneLegal(string mobile)
        {
            return mobile != null && Regex.IsMatch(mobile, @"^[5689]\d{7}$");
        }

        /// <summary>
        /// 澳门手机号
        /// </summary>
        public static bool isAMPhoneLegal(string mobile)
        {
            return mobile != null && Regex.IsMatch(mobile, @"^6\d{7}$");
        }

        /// <summary>
        /// 台湾手机号
        /// </summary>
        public static bool isTWPhoneLegal(string mobile)
        {
            // Nine digits starting with 9, or ten when a leading 0 is added.
            return mobile != null && Regex.IsMatch(mobile, @"^0?9\d{8}$");
        }

        /// <summary>
        /// 密码: 6-20 位数字或字母
        /// </summary>
        public static bool CheckPassword(string password)
        {
            return password != null && Regex.IsMatch(password, @"^[0-9A-Za-z]{6,20}$");
        }

        public static bool IsUrl(string url)
        {
            Uri uri;
            // Only absolute http or https addresses pass; null or relative input gives false.
            return Uri.TryCreate(url, UriKind.Absolute, out uri)
                && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
        }

        // GB2312 一级汉字按拼音排序, 各声母在 GB2312 中的起始编码
        private static readonly int[] LetterStarts = { 45217, 45253, 45761, 46318, 46826, 47010, 47297, 47614, 48119, 49062, 49324, 49896, 50371, 50614, 50622, 50906, 51387, 51446, 52218, 52698, 52980, 53689, 54481, 55290 };
        private const string Letters = "ABCDEFGHJKLMNOPQRSTWXYZ";

        /// <summary>
        /// 首字母(汉字取拼音首字母), 其他为 "#"
        /// </summary>
        public static string GetFirstLetter(this string str)
        {
            if (string.IsNullOrEmpty(str))
                return "#";
            char c = str[0];
            // ASCII letters are upper-cased; digits and other ASCII symbols give "#".
            if (c < 128)
                return char.IsLetter(c) ? char.ToUpperInvariant(c).ToString() : "#";
            byte[] bytes = Encoding.GetEncoding("GB2312").GetBytes(c.ToString());
            // A character that GB2312 does not encode as two bytes gives "#".
            if (bytes.Length < 2)
                return "#";
            // E.g. bytes 176 and 200 give 176*256+200 = 45256, which lies in the second range and
            // returns "B".
            int code = bytes[0] * 256 + bytes[1];
            for (int i = 0; i < Letters.Length; i++)
            {
                // Letters has one fewer entry than LetterStarts, so i + 1 stays in range; codes
                // below the first start, or at or above the last, give "#".
                if (code >= LetterStarts[i] && code < LetterStarts[i + 1])
                    return Letters[i].ToString();
            }
            return "#";
        }
    }
}
