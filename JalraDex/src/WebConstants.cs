/*
 * Encodes and decodes nested string lists using three separators built from one, two or three
 * pipes. Join methods build a level by putting its separator between items, and split methods
 * reverse that. Because the longer separators contain the shorter ones, a string must be split at
 * the outermost level first and each piece then split at the next level down.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace JalraDex
{
    public enum LoginProvider { None, XBoxLive, PSN }
    public enum MultiplayerNetwork { HBit, XBoxLiveCross, XBoxLiveExclusive, PSNCross }
    public static class WebConstants
    {
        public static bool old_system = false;

        public const string level_1_separator = "|";
        /// <summary>
        /// Splitting on a single pipe also cuts through longer separators: "a||b" gives ["a", "",
        /// "b"].
        /// </summary>
        public static string[] level_1_split(string r)
        {
            return r.Split(new string[] { level_1_separator }, StringSplitOptions.None);
        }
        public const string level_2_separator = "||";
        public static string[] level_2_split(string r)
        {
            return r.Split(new string[] { level_2_separator }, StringSplitOptions.None);
        }
        /// <summary>
        /// An empty last item can merge with an outer separator: level_2_join("a|", "c") gives
        /// "a|||c", which level_3_split then cuts apart.
        /// </summary>
        public const string level_3_separator = "|||";
        public static string[] level_3_split(string r)
        {
            return r.Split(new string[] { level_3_separator }, StringSplitOptions.None);
        }
        public static string level_1_join(IEnumerable<string> strin)
        {
            return string.Join(level_1_separator, strin);
        }
        /// <summary>
        /// Arguments of mixed types such as numbers bind here and are turned into text with
        /// ToString.
        /// </summary>
        public static string level_1_join(params object[] strin)
        {
            return string.Join(level_1_separator, strin);
        }
        public static string level_1_join(params string[] strin)
        {
            return string.Join(level_1_separator, strin);
        }
        public static string level_2_join(IEnumerable<string> strin)
        {
            return string.Join(level_2_separator, strin);
        }
        public static string level_2_join(params object[] strin)
        {
            return string.Join(level_2_separator, strin);
        }
        public static string level_2_join(params string[] strin)
        {
            return string.Join(level_2_separator, strin);
        }
        public static string level_3_join(IEnumerable<string> strin)
        {
            return string.Join(level_3_separator, strin);
        }
        public static string level_3_join(params object[] strin)
        {
            return string.Join(level_3_separator, strin);
        }
        public static string level_3_join(params string[] strin)
        {
            return string.Join(level_3_separator, strin);
        }
    }
}
