using System;
using System.Collections.Generic;

namespace Caltetix.HA.SystemResourceMonitor.ConfigurationFunction
{
    /// <summary>
    /// 値オブジェクトのユーティリティ
    /// </summary>
    class Common
    {
        /// <summary>
        /// [string]に変換します
        /// </summary>
        /// <param name="obj">値オブジェクト</param>
        /// <param name="key">欲しい値の名前</param>
        /// <returns>値オブジェクトが無い場合は空文字、ある場合は要素value</returns>
        internal static string GetValueToString(Dictionary<string, string> obj, string key)
        {
            // Any failure here, including a missing key or a null dictionary, yields an empty
            // string instead of throwing, so every typed getter below sees "" for absent data.
            try
            {
                // The indexer throws KeyNotFoundException for an absent key and
                // ArgumentNullException for a null key; both land in the catch below.
                return obj[key].ToString();
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// [bool]に変換します
        /// </summary>
        /// <param name="obj">値オブジェクト</param>
        /// <param name="key">欲しい値の名前</param>
        /// <returns>値オブジェクトが無い場合はfalse、ある場合は要素value</returns>
        internal static bool GetValueToBoolean(Dictionary<string, string> obj, string key)
        {
            bool out_data;
            // The TryParse result is ignored: an empty, misspelt or non-boolean value leaves
            // out_data at false, so "absent" and "false" cannot be told apart.
            bool.TryParse(GetValueToString(obj, key), out out_data);
            return out_data;
        }
        
        /// <summary>
        /// [ushort]に変換します
        /// </summary>
        /// <param name="obj">値オブジェクト</param>
        /// <param name="key">欲しい値の名前</param>
        /// <returns>値オブジェクトが無い場合は0、ある場合は要素value</returns>
        internal static ushort GetValueToUInt16(Dictionary<string, string> obj, string key)
        {
            ushort out_data;
            // Negative, non-numeric and out-of-range text such as "70000" all fall back to 0
            // rather than failing.
            ushort.TryParse(GetValueToString(obj, key), out out_data);
            return out_data;
        }

        /// <summary>
        /// [short]に変換します
        /// </summary>
        /// <param name="obj">値オブジェクト</param>
        /// <param name="key">欲しい値の名前</param>
        /// <returns>値オブジェクトが無い場合は0、ある場合は要素value</returns>
        internal static short GetValueToInt16(Dictionary<string, string> obj, string key)
        {
            short out_data;
            short.TryParse(GetValueToString(obj, key), out out_data);
            return out_data;
        }

        /// <summary>
        /// [uint]に変換します
        /// </summary>
        /// <param name="obj">値オブジェクト</param>
        /// <param name="key">欲しい値の名前</param>
        /// <returns>値オブジェクトが無い場合は0、ある場合は要素value</returns>
        internal static uint GetValueToUInt32(Dictionary<string, string> obj, string key)
        {
            uint out_data;
            uint.TryParse(GetValueToString(obj, key), out out_data);
            return out_data;
        }

        /// <summary>
        /// [ulong]に変換します
        /// </summary>
        /// <param name="obj">値オブジェクト</param>
        /// <param name="key">欲しい値の名前</param>
        /// <returns>値オブジェクトが無い場合は0、ある場合は要素value</returns>
        internal static ulong GetValueToUInt64(Dictionary<string, string> obj, string key)
        {
            ulong out_data;
            // Values above 18446744073709551615 or with a minus sign parse to 0, so a zero reading
            // may mean bad input.
            ulong.TryParse(GetValueToString(obj, key), out out_data);
            return out_data;
        }

        /// <summary>
        /// [bool]に変換します
        /// </summary>
        /// <param name="obj">値オブジェクト</param>
        /// <param name="key">欲しい値の名前</param>
        /// <returns>値オブジェクトが無い場合はfalse、ある場合は要素value</returns>
        internal static bool GetValueToBool(Dictionary<string, string> obj, string key)
        {
            bool out_data;
            bool.TryParse(GetValueToString(obj, key), out out_data);
            return out_data;
        }

        /// <summary>
        /// [DateTimeTick(ulong)]に変換します
        /// </summary>
        /// <param name="obj">値オブジェクト</param>
        /// <param name="key">欲しい値の名前</param>
        /// <returns>値オブジェクトが無い場合は0、ある場合は要素value</returns>
        internal static DateTime GetValueToDateTime(Dictionary<string, string> obj, string key)
        {
            // The parsed value is taken as ticks of 100 ns; a missing key, or a value past
            // DateTime.MaxValue, gives DateTime.MinValue like the other getters' 0.
            ulong ticks = GetValueToUInt64(obj, key);
            return new DateTime(ticks <= (ulong)DateTime.MaxValue.Ticks ? (long)ticks : 0);
        }

        /// <summary>
        /// Same fallback as the other getters: anything outside 0 to 255 or unparsable becomes 0.
        /// </summary>
        internal static byte GetValueToByte(Dictionary<string, string> obj, string key)
        {
            byte out_data;
            byte.TryParse(GetValueToString(obj, key), out out_data);
            return out_data;
        }
    }
}
