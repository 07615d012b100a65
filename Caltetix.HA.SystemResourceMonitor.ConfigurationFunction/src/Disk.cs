/*
 * Builds a read-only snapshot of one drive's fragmentation percentages, used space, volume size
 * and defrag setting from a string dictionary, stamped with the caller's collection time.
 */
using System.Collections.Generic;

namespace Caltetix.HA.SystemResourceMonitor.ConfigurationFunction
{
    /// <summary>
    /// ディスクの情報クラスです。
    /// </summary>
    public class Disk : SRMTableBase
    {
        /// <summary>ドライブレター </summary>
        public string DriveLetter { get; private set; }

        /// <summary>ファイルのパーセンテージフラグメンテーション </summary>
        public uint FilePercentFragmentation { get; private set; }

        /// <summary>ファイル/フリースペースのパーセンテージフラグメンテーション </summary>
        public uint TotalPercentFragmentation { get; private set; }

        /// <summary>使用容量 </summary>
        public ulong UsedSpace { get; private set; }

        /// <summary>ボリュームサイズ(byte) </summary>
        public ulong VolumeSize { get; private set; }

        /// <summary>デフラグ状態（on：有効、off：無効） </summary>
        public bool DefragStatus { get; private set; }


        /// <summary>コンストラクタ</summary>
        /// <param name="obj">値オブジェクト</param>
        public Disk(Dictionary<string,string> obj, string collectTime)
        {
            // collectTime is stored as given, with no parsing or format check.
            CollectTime = collectTime;
            DriveLetter = Common.GetValueToString(obj, "DriveLetter");
            // GetValueToUInt32 gives 0 for a missing key or for text such as "12.5", "-3" or
            // "1,024", so 0 here cannot be told apart from an absent value.
            FilePercentFragmentation = Common.GetValueToUInt32(obj, "FilePercentFragmentation");
            TotalPercentFragmentation = Common.GetValueToUInt32(obj, "TotalPercentFragmentation");
            UsedSpace = Common.GetValueToUInt64(obj, "UsedSpace");
            VolumeSize = Common.GetValueToUInt64(obj, "VolumeSize");
            // Only text that bool.TryParse reads as true, such as "True" or "true", sets this; any
            // other text or a missing key gives false.
            DefragStatus = Common.GetValueToBoolean(obj, "DefragStatus");
        }
    }
}
