/*
 * Holds one system-wide thread-count sample, read from the dictionary key "Threads" through
 * Common.GetValueToUInt32 and stamped with the caller's collect time; nothing changes after
 * construction.
 */
using System.Collections.Generic;

namespace Caltetix.HA.SystemResourceMonitor.ConfigurationFunction
{
    /// <summary>
    /// パフォーマンスデータクラスです。(Win32_PerfRawData_PerfOS_System)
    /// </summary>
    public class PerfOSSystem : SRMTableBase
    {
        /// <summary> スレッド数 </summary>
        public uint Threads { get; private set; }

        /// <summary>コンストラクタ</summary>
        /// <param name="obj">値オブジェクト</param>
        /// <param name="collectTime">取得日時</param>
        public PerfOSSystem(Dictionary<string, string> obj, string collectTime)
        {
            CollectTime = collectTime;
            Threads = Common.GetValueToUInt32(obj, "Threads");
        }
    }
}
