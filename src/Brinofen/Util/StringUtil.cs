/*
 * Formats values for display: seconds as a clock string, text cut to a length with an ellipsis,
 * and byte counts in B, KB, MB or GB in steps of 1024.
 */
using System;

/// <summary>
/// 完成日期 : 2019-01-10
/// </summary>
namespace Brinofen.Util
{
    public class StringUtil
    {
        /// <summary>
        /// 秒速转时间格式
        /// </summary>
        /// <param name="time"></param>
        public static string SecondToHour(double time)
        {
            int hour = 0;
            int minute = 0;
            int second = 0;

            // The fraction is dropped, not rounded: 3725.9 gives 3725 seconds, then 62 minutes and
            // 5 seconds, then 1 hour and 2 minutes, returned as "01:02:05"; 125 gives "02:05"
            // because a zero hour is left out.
            second = (int)time;
            if (second >= 60)
            {
                minute = second / 60;
                second = second % 60;
            }
            if (minute >= 60)
            {
                hour = minute / 60;
                minute = minute % 60;
            }

            if (hour > 0)
            {
                return hour.ToString("00") + ":" + minute.ToString("00") + ":" + second.ToString("00");
            }
            else
            {
                return minute.ToString("00") + ":" + second.ToString("00");
            }
        }
        /// <summary>
        /// 字体截取
        /// </summary>
        public static string InterceptionLength(string str, int length)
        {
            string showStr = str;
            if (str.Length > length)
            {
                // The ellipsis is added after the cut, so ("abcdef", 3) gives "abc...", which is
                // length + 3 characters long.
                showStr = str.Substring(0, length) + "...";
            }
            return showStr;
        }
        /// <summary>
        /// 字节转换
        /// </summary>
        public static string ByteConversion(double length)
        {
            string string_length;

            // Bounds are checked before rounding, so 1023.6 stays in bytes and prints "1024B";
            // Math.Round rounds halves to even, so 2560 bytes (2.5 KB) prints "2KB".
            if (length < 1024)
            {
                string_length = Math.Round(length, 0) + "B";
            }
            else if (length < 1024 * 1024)
            {
                string_length = Math.Round(length / 1024.0, 0) + "KB";
            }
            else if (length < 1024 * 1024 * 1024)
            {
                // MB and GB keep two decimals, printed with the current culture's decimal
                // separator.
                string_length = Math.Round(length / 1024.0 / 1024.0, 2) + "MB";
            }
            else
            {
                string_length = Math.Round(length / 1024.0 / 1024.0 / 1024.0, 2) + "GB";
            }

            return string_length;
        }
    }
}
