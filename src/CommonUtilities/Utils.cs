/*
 * Static helpers for a Unity client. They turn second counts into clock or day/hour/minute
 * strings, convert between int Unix seconds and DateTime, inflate gzip bytes, join and trim
 * strings, and log request parameters. They also validate names, print a transform's hierarchy
 * path and hex-encode an MD5 hash. The methods hold no shared state; the only links are that
 * DecompressToStr builds on Decompress, IsInToday and UnixTimeToString build on FromUnixTime,
 * intArrayToStrArr builds on IntToString, and the countdown formatters pad through
 * _getFormatTimeString.
 */
using System.Collections;
using UnityEngine;
using System.IO;
using System.Collections.Generic;
using System;
using System.Security.Cryptography;
using System.Text;

using System.Linq;
using UnityEngine.UI;

namespace CommonUtilities
{


    public static class Utils
    {
        /// <summary>
        /// Hours wrap at 24 and minutes and seconds are zero-padded; for example 90061 gives 25
        /// hours, kept as 1, and the 61 seconds left give "1:01:01".
        /// </summary>
        public static string ts2HMS(long ts)
        {
            long hour = ts / 3600 % 24;
            ts = ts % 3600;
            long min = ts / 60;
            long sec = ts % 60;

            return string.Format("{0}:{1:00}:{2:00}", hour, min, sec);

        }
        /// <summary>
        /// Hours are not wrapped, and sp is placed after the H and M units; 3725 with sp " " gives
        /// "1H 02M 05S", or "1H 2M 5S" when fixzero is false.
        /// </summary>
        public static string ts2HSMWithUnit(long ts, string sp = "", bool fixzero = true)
        {
            long hour = ts / 3600;
            ts = ts % 3600;
            long min = ts / 60;
            long sec = ts % 60;
            if (fixzero)
            {
                return string.Format("{0}H{3}{1:00}M{4}{2:00}S", hour, min, sec, sp, sp);
            }
            else
            {
                return string.Format("{0}H{3}{1}M{4}{2}S", hour, min, sec, sp, sp);
            }

        }
        /// <summary>
        /// Leftover seconds are dropped, not rounded: 3725 gives "1h 02m".
        /// </summary>
        public static string ts2HM(long ts)
        {
            long hour = ts / 3600;
            ts = ts % 3600;
            long min = ts / 60;
            return string.Format("{0}h {1:00}m", hour, min);
        }

        /// <summary>
        /// Splits whole days out of the hour count and drops leftover seconds; 90061 is 25 hours,
        /// so it gives "1d 1h 1m".
        /// </summary>
        public static string ts2DHM(long ts)
        {
            long hour = ts / 3600;
            long day = hour / 24;
            hour = hour % 24;
            ts = ts % 3600;
            long min = ts / 60;
            return string.Format("{0}d {1}h {2}m", day, hour, min);
        }

        /// <summary>
        /// Same split as ts2DHM, but day, hour and minute are also handed back through the out
        /// parameters.
        /// </summary>
        public static string ts2SeperateDHM(long ts, out int d, out int h, out int m)
        {
            h = (int)(ts / 3600);
            d = h / 24;
            h = h % 24;
            ts = ts % 3600;
            m = (int)ts / 60;
            Mathf.Clamp(m, 0, m);
            return string.Format("{0}d {1}h {2}m", d, h, m);
        }

        /// <summary>
        /// Extension on int seconds since the Unix epoch; the result has DateTimeKind.Utc, so a
        /// later ToLocalTime converts it properly.
        /// </summary>
        public static DateTime FromUnixTime(this int unixTime)
        {
            var epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            return epoch.AddSeconds(unixTime);
        }

        /// <summary>
        /// Compares calendar dates in UTC, so the day boundary is UTC midnight rather than local
        /// midnight.
        /// </summary>
        public static bool IsInToday(this int unixTime)
        {
            DateTime time = FromUnixTime(unixTime);
            DateTime now = DateTime.UtcNow;
            return now.Year == time.Year && now.Month == time.Month && now.Day == time.Day;
        }

        /// <summary>
        /// Subtraction ignores DateTimeKind, so the value only counts seconds since the epoch when
        /// date holds UTC; Convert.ToInt32 rounds fractional seconds to the nearest integer and
        /// throws OverflowException beyond the int range.
        /// </summary>
        public static int ToUnixTime(this DateTime date)
        {
            var epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            return Convert.ToInt32((date - epoch).TotalSeconds);
        }


        /// <summary>
        /// Inflates with Decompress and decodes the whole result as UTF-8.
        /// </summary>
        public static string DecompressToStr(byte[] gzip, int length)
        {
            byte[] buf = Decompress(gzip, length);
            return System.Text.Encoding.UTF8.GetString(buf, 0, buf.Length);

        }

        /// <summary>
        /// Reads gzip data from the first length bytes of the array in 4096-byte chunks, appending
        /// each chunk to a MemoryStream until Read returns 0.
        /// </summary>
        public static byte[] Decompress(byte[] gzip, int length)
        {

            Stream stream = new System.IO.Compression.GZipStream(new MemoryStream(gzip, 0, length), System.IO.Compression.CompressionMode.Decompress);

            byte[] decompressedBytes = new byte[0x1000];
            MemoryStream ms = new MemoryStream();

            int decompressBytesAmount;
            try
            {
                do
                {
                    decompressBytesAmount = stream.Read(decompressedBytes, 0, 0x1000);

                    if (decompressBytesAmount > 0)
                    {
                        ms.Write(decompressedBytes, 0, decompressBytesAmount);
                    }


                } while (decompressBytesAmount > 0);

            }
            catch (Exception ex)
            {
                Debug.Log("Exception: " + ex);
                Debug.Log(ex.StackTrace);
            }

            // Reached after success and after a logged failure alike, so a corrupt stream yields
            // whatever bytes were inflated before the error, possibly none.
            return ms.ToArray();


        }

        /// <summary>
        /// for list to ipc api parameter temp method {a,b,c}
        /// </summary>
        /// <param name="arr"></param>
        /// <returns></returns>
        public static string IntArrayToStr(List<int> arr)
        {
            // The comma is skipped after the last item, so [1, 2, 3] gives "1,2,3" and an empty
            // list gives an empty string.
            string s = "";
            for (int i = 0, j = arr.Count; i < j; i++)
            {
                s += arr[i].ToString();
                if (i != j - 1)
                {
                    s += ",";
                }
            }
            return s;
        }
        /// <summary>
        /// Cuts str to its first n characters and appends "..." only when it is longer than n;
        /// "abcdef" with n 3 gives "abc...", while null or short strings come back unchanged.
        /// </summary>
        public static string dotString(string str, int n)
        {
            if (str != null && str.Length > n)
            {
                str = str.Substring(0, n) + "...";
            }

            return str;
        }


        /// <summary>
        /// Logs the "action" entry on its own line, then every other pair as key=value joined by
        /// "&amp;" in the dictionary's enumeration order; a null dictionary throws.
        /// </summary>
        public static void LogRequest(IDictionary<string, string> dic)
        {
            if (dic.ContainsKey("action"))
            {
                Debug.Log("====== action: " + dic["action"] + " =====\n");
            }

            string s = "";
            foreach (KeyValuePair<string, string> v in dic)
            {
                if (v.Key != "action")
                {
                    if (!string.IsNullOrEmpty(s))
                    {
                        s += "&";
                    }
                    s += v.Key;
                    s += "=";
                    s += v.Value;
                }

            }

            Debug.Log(s + "\n");
        }


        public static bool IsOldIos()
        {

            return false;
        }

        public static string IntToString(int i)
        {
            return i.ToString();
        }

        public static string[] intArrayToStrArr(int[] int_array)
        {
            // Array.ConvertAll returns a new string array of the same length, each element
            // produced by IntToString.
            return Array.ConvertAll(int_array, new Converter<int, string>(IntToString));
        }

        public static long getUnixTime_UTC_NOW()
        {
            // 1970.1.1 to UTC NOW seconds
            return (long)(DateTime.UtcNow - (System.DateTime.Parse("1970.1.1"))).TotalSeconds;

        }

        // 1970.1.1 + d 
        public static System.DateTime fromUnixTime_UTC(int d)
        {
            // Unlike FromUnixTime, this epoch has DateTimeKind.Unspecified, so ToLocalTime treats
            // the result as UTC while ToUniversalTime treats it as local.
            System.DateTime ret = new DateTime(1970, 1, 1);
            ret = ret.AddSeconds(d);
            return ret;
        }
        /// <summary>
        /// UTC时间转换到当前时区
        /// </summary>
        /// <param name="utcTime"></param>
        /// <returns></returns>
        public static string UTCTimeToLocalTime(string utcTime, string informat = "d", string outformat = "d")
        {
            System.Globalization.CultureInfo myCI = System.Globalization.CultureInfo.InvariantCulture;
            DateTime localTime;
            try
            {
                // utcTime must match informat exactly; with the default "d" and the invariant
                // culture that is the MM/dd/yyyy short date pattern.
                localTime = DateTime.ParseExact(utcTime, informat, myCI);
            }
            catch (FormatException)
            {
                Debug.LogError("Time format exception!" + utcTime);
                // On a parse failure the current local time is used instead; a null utcTime throws
                // ArgumentNullException, which is not caught here.
                localTime = DateTime.Now;
            }
            // A parsed value has Kind Unspecified and is treated as UTC here, while the
            // DateTime.Now fallback is already Local and stays unchanged; the output uses the
            // current culture.
            localTime = localTime.ToLocalTime();
            return localTime.ToString(outformat);
        }

        /// <summary>
        /// UTC时间的秒数转换到当前时区
        /// </summary>
        /// <param name="seconds"></param>
        /// <returns></returns>
        public static string UnixTimeToString(int seconds)
        {
            // Takes the UTC DateTime from FromUnixTime and formats its local time with the current
            // culture's default pattern.
            DateTime time = FromUnixTime(seconds);
            time = time.ToLocalTime();
            return time.ToString();
        }

        public static bool IsValidGuildString(string name)
        {
            // Accepts Unicode letters and digits plus underscore, so non-Latin letters pass; an
            // empty name returns true and a null name throws.
            foreach (var c in name.ToCharArray())
            {
                if (c != '_' && !char.IsLetterOrDigit(c))
                {
                    return false;
                }
            }
            return true;
        }

        public static bool IsValidGuildTitleName(string name)
        {
            // Only Unicode letters pass; digits, spaces and underscores fail, and an empty name
            // returns true.
            foreach (var c in name.ToCharArray())
            {
                if (!char.IsLetter(c))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// dc is a count of seconds; 90061 gives day "1" and zero-padded "01:01", so "1 01:01", or
        /// "1 01:01:01" with seconds.
        /// </summary>
        public static string FormatDowncount(int dc, bool withSeconds = false)
        {
            var day = (dc / 86400).ToString();
            var hour = _getFormatTimeString(dc / 60 / 60 % 24);
            var min = _getFormatTimeString(dc / 60 % 60);
            var sec = _getFormatTimeString(dc % 60);

            if (withSeconds)
            {
                return day + " " + hour + ":" + min + ":" + sec;
            }
            else
            {
                return day + " " + hour + ":" + min;
            }

        }

        /// <summary>
        /// Hours are not split into days, so 90061 gives "25:01:01".
        /// </summary>
        public static string FormatDowncountByHour(int dc)
        {
            var hour = _getFormatTimeString(dc / 60 / 60);
            var min = _getFormatTimeString(dc / 60 % 60);
            var sec = _getFormatTimeString(dc % 60);

            return hour + ":" + min + ":" + sec;
        }

        /// <summary>
        /// Pads values below 10 with one leading zero; 5 gives "05", while 10 and up are unchanged.
        /// </summary>
        private static string _getFormatTimeString(int t)
        {
            return (t >= 10) ? t.ToString() : ("0" + t.ToString());
        }


        /// <summary>
        /// Walks from t up through its parents, inserting each name at the front so the root comes
        /// first; a chain Canvas/Panel/Button gives "Canvas--&gt;Panel--&gt;Button".
        /// </summary>
        public static string DumpNodePath(Transform t, int maxLevel = 10)
        {

            int level = 0;
            List<string> s = new List<string>();
            // At most maxLevel names are collected, so ancestors above that depth are left out; a
            // maxLevel of 0 or a null t gives an empty string.
            while (t != null && level++ < maxLevel)
            {
                s.Insert(0, t.gameObject.name);
                t = t.parent;
            }

            return String.Join("-->", s.ToArray());
        }

        public static string GetMd5Hash(MD5 md5Hash, string input)
        {
            byte[] data = md5Hash.ComputeHash(Encoding.UTF8.GetBytes(input));

            // Create a new Stringbuilder to collect the bytes
            // and create a string.
            StringBuilder sBuilder = new StringBuilder();

            // Loop through each byte of the hashed data
            // and format each one as a hexadecimal string.
            for (int i = 0; i < data.Length; i++)
            {
                // "x2" writes each byte as two lowercase hex digits, so an MD5 digest becomes a
                // 32-character string.
                sBuilder.Append(data[i].ToString("x2"));
            }

            // Return the hexadecimal string.
            return sBuilder.ToString();
        }
    }
}
