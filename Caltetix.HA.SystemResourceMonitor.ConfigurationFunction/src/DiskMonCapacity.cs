/*
 * Reads one drive's letter, type, file system format, available and total free space, total size
 * and status from a string dictionary. The values go into read-only properties stamped with the
 * caller's collection time.
 */
using System;
using System.Collections.Generic;

namespace Caltetix.HA.SystemResourceMonitor.ConfigurationFunction
{
    /// <summary>
    /// ドライブ容量のクラス
    /// </summary>
    public class DiskMonCapacity : SRMTableBase
    {
        /// <summary>
        /// ドライブレター
        /// </summary>
        public string DriveLetter { get; private set; }
     
        /// <summary>
        /// ドライブタイプ
        /// </summary>
        public string DriveType { get; private set; }

        /// <summary>
        /// ファイルシステム形式
        /// </summary>
        public string DriveFormat { get; private set; }

        /// <summary>
        /// ドライブ空き容量(Byte)
        /// </summary>
        public ulong AvailableFreeSpace { get; private set; }

        /// <summary>
        /// ドライブ総空き容量(Byte)
        /// </summary>
        public ulong TotalFreeSpace { get; private set; }

        /// <summary>
        /// ドライブの容量総和（Byte）
        /// </summary>
        public ulong TotalSize { get; private set; }

        /// <summary>
        /// ディスク状態（true：有効、false：無効）
        /// </summary>
        public bool Status { get; private set; }


        /// <summary>
        /// Each value is looked up under its property name as the key; a missing key gives "", 0 or
        /// false instead of throwing.
        /// </summary>
        public DiskMonCapacity(Dictionary<string, string> obj, string collectTime)
        {
            CollectTime = collectTime;
            DriveLetter = Common.GetValueToString(obj, "DriveLetter");
            DriveType = Common.GetValueToString(obj, "DriveType");
            DriveFormat = Common.GetValueToString(obj, "DriveFormat");
            // Sizes parse as ulong, so a fraction, a negative number, a thousands separator such
            // as "1,024", or anything above 18446744073709551615 becomes 0.
            AvailableFreeSpace = Common.GetValueToUInt64(obj, "AvailableFreeSpace");
            TotalFreeSpace = Common.GetValueToUInt64(obj, "TotalFreeSpace");
            // TotalSize, AvailableFreeSpace and TotalFreeSpace are stored independently; nothing
            // here checks that free space is at most TotalSize.
            TotalSize = Common.GetValueToUInt64(obj, "TotalSize");
            // Status is true only for text that bool.TryParse accepts as true, in any letter case;
            // "1", "on" or a missing key all give false.
            Status = Common.GetValueToBoolean(obj, "Status");
        }
    }
}
