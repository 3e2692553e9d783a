/*
 * Adds a string extension that returns the text between the first start marker and the next end
 * marker after it, or empty when either is absent.
 */
using System;
namespace Kingdee.BOS.CmdScheduler
{
    public static class StringEx
    {
        /// <summary>
        /// 提取source中start与end之间的子串
        /// </summary>
        /// <param name="source">原字符串</param>
        /// <param name="start">开始</param>
        /// <param name="end">结束</param>
        /// <returns></returns>
        public static string SubStringBetween(this string source, string start, string end)
        {
            // If the source has no CRLF, CRLF in both markers becomes LF, so markers written with
            // \r\n still match LF-only text.
            if (source.IndexOf("\r\n") == -1)
            {
                start = start.Replace("\r\n", "\n");
                end = end.Replace("\r\n", "\n");
            }
            int startIndex = source.IndexOf(start);
            if (startIndex == -1) return "";
            // The end search begins after the start marker, e.g. 'a[x]b' with '[' and ']' gives
            // 'x'.
            int endIndex = source.IndexOf(end, startIndex + start.Length);
            if (endIndex < startIndex + start.Length)
            {
                return "";
            }
            return source.Substring(startIndex + start.Length, endIndex - startIndex - start.Length);
        }
    }
}
