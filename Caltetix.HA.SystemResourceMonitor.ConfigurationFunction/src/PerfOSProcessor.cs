/*
 * Holds one sample of raw processor counters for a named instance, filled once in the constructor
 * from a name-to-value dictionary through the Common conversion helpers, with keys identical to
 * the property names.
 */
using System.Collections.Generic;

namespace Caltetix.HA.SystemResourceMonitor.ConfigurationFunction
{
    /// <summary>
    /// プロセッサパフォーマンスデータクラスです。(Win32_PerfRawData_PerfOS_Processor / Win32_PerfRawData_Counters_ProcessorInformation)
    /// </summary>
    public class PerfOSProcessor : SRMTableBase
    {
        /// <summary> インスタンス名（CPU番号または_Total） </summary>
        public string Name { get; private set; }

        /// <summary> 特権モードのCPU時間（100ns単位） </summary>
        public ulong PercentPrivilegedTime { get; private set; }

        /// <summary> ユーザーモードのCPU時間（100ns単位） </summary>
        public ulong PercentUserTime { get; private set; }

        /// <summary> 取得時のタイムスタンプ（100ns単位） </summary>
        public ulong Timestamp_Sys100NS { get; private set; }

        /// <summary>コンストラクタ</summary>
        /// <param name="obj">値オブジェクト</param>
        /// <param name="collectTime">取得日時</param>
        public PerfOSProcessor(Dictionary<string, string> obj, string collectTime)
        {
            // CollectTime comes from the caller rather than from the dictionary, so rows built in
            // one pass can share a timestamp; the counters are stored as read, and a rate would
            // need two samples.
            CollectTime = collectTime;
            Name = Common.GetValueToString(obj, "Name");
            PercentPrivilegedTime = Common.GetValueToUInt64(obj, "PercentPrivilegedTime");
            PercentUserTime = Common.GetValueToUInt64(obj, "PercentUserTime");
            Timestamp_Sys100NS = Common.GetValueToUInt64(obj, "Timestamp_Sys100NS");
        }
    }
}
