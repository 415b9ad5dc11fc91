using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Text.RegularExpressions;
namespace _3DMeetingBar.DBHelper
{
    public static class StringHelper
    {
        /// <summary>
        /// 判断是否是中文
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static bool IsChinese(string str)

        {
            // Each character is tested on its own against the 一-龥 range. A surrogate pair
            // therefore fails, because its halves are tested separately.
            Regex rx = new Regex("^[一-龥]$");
            // An empty string skips the loop and returns true. A null string throws.
            for (int i = 0; i < str.Length; i++)
            {
                //单个字符匹配
                if (!rx.IsMatch(str.Substring(i, 1)))
                {
                    return false;
                }
            }
            return true;

        }
        /// <summary>
        /// 排序字符串，按英文字母先后
        /// </summary>
        /// <param name="str1"></param>
        /// <param name="str2"></param>
        /// <returns></returns>
        public static int SortStr(string str1, string str2)
        {
            string[] arr = new[] { str1, str2 };
            //按首字母排序
            CultureInfo CI = new CultureInfo(0x0804);//根据语言种类不同
            // The sort uses the Chinese (PRC) culture's comparer.
            Array.Sort(arr, StringComparer.Create(CI, false));
            // As a comparison: 0 for equal strings, -1 when str1 sorts first and 1 otherwise.
            if (String.Compare(str1, str2, false, CI) == 0)
                return 0;
            if (arr[0] == str1)
                return -1;
            else return 1;
        }
        /// <summary>
        /// 排序列表
        /// </summary>
        /// <param name="arrlist"></param>
        /// <param name="type">语言种类：1中文，其他为按笔画排序</param>
        /// <returns></returns>
        public static List<string> SortList(List<string> arrlist, int? type = 1)
        {
            // The input list is copied, so the caller's list keeps its order.
            string[] arr = arrlist.ToArray();
            //按首字母排序
            if (type.Value == 1)
            {
                CultureInfo CI = new CultureInfo(0x0804);//根据语言种类不同
                Array.Sort(arr, StringComparer.Create(CI, false));
            }
            else
            {
                CultureInfo CI = new CultureInfo(0x20804);//根据语言种类不同
                // Only this sort uses the culture; the thread's culture is left as it is.
                Array.Sort(arr, StringComparer.Create(CI, false));
            }
            return arr.ToList();
        }
    }
}
