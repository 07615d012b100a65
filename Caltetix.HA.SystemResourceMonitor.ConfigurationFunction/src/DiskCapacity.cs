/*
 * Holds one drive's capacity analysis state: total size, a current and previous error flag, a
 * count of changed-disk judgments, reached flags for each threshold, and one child each for usage
 * rate and free space. The constructor creates both children and zeroes their times, recorded
 * values and counters, so a new object starts with no history. The top-level fields are not set
 * here and keep C# defaults: 0, false, or null for DriveFormat.
 */
using System;

namespace Caltetix.HA.SystemResourceMonitor.ConfigurationFunction
{
    /// <summary>
    /// ドライブ容量の解析用クラス
    /// </summary>
    public class DiskCapacity : SRMTableBase
    {
        /// <summary>
        /// ドライブの容量総和(Byte)
        /// </summary>
        public ulong TotalSize { get; set; }

        /// <summary>
        /// エラーフラグ（0：確保済、1：警報、2：注意）
        /// </summary>
        public uint ErrorFlag { get; set; }

        /// <summary>
        /// エラーフラグの監視メソッドの前回呼び出し時の値
        /// </summary>
        public uint OldErrorFlag { get; set; }

        /// <summary>
        /// ファイルシステムの形式
        /// 輻輳管理用で、データベースから取得しない値
        /// 初期化はBlank、終了はBlankにしておく
        /// </summary>
        public string DriveFormat { get; set; }

        /// <summary>
        /// ディスクが変更されていると判断した回数
        /// </summary>
        public uint DiskInvalidCount { get; set; }

        /// <summary>
        /// ドライブ容量使用率の警報レート到達フラグ（0：未到達、1：到達）<br/>
        /// 輻輳管理用で、データベースから取得しない値
        /// </summary>
        public bool SgRateWarningStatus { get; set; }

        /// <summary>
        /// ドライブ容量使用率の注意レート到達フラグ（0：未到達、1：到達）<br/>
        /// 輻輳管理用で、データベースから取得しない値
        /// </summary>
        public bool SgRateNoticeStatus { get; set; }

        /// <summary>
        /// ドライブ空き容量の警報サイズ到達フラグ（0：未到達、1：到達）<br/>
        /// 輻輳管理用で、データベースから取得しない値
        /// </summary>
        public bool SgSizeWarningStatus { get; set; }

        /// <summary>
        /// ドライブ空き容量の注意サイズ到達フラグ（0：未到達、1：到達）<br/>
        /// 輻輳管理用で、データベースから取得しない値
        /// </summary>
        public bool SgSizeNoticeStatus { get; set; }

        /// <summary>
        /// ドライブ容量使用率の解析用
        /// </summary>
        public DiskCapacityRate DiskCapacityRate { get; set; }
        /// <summary>
        /// ドライブ空き容量の解析用
        /// </summary>
        public DiskCapacitySize DiskCapacitySize { get; set; }

        /// <summary>
        /// 警報ドライブ空き容量発生フラグ（0：未発生、1：発生）
        /// 輻輳管理用で、データベースから取得しない値
        /// </summary>
        public bool SgWarningDiskSizeError { get; set; }

        /// <summary>
        /// 注意ドライブ空き容量発生フラグ（0：未発生、1：発生）
        /// 輻輳管理用で、データベースから取得しない値
        /// </summary>
        public bool SgNoticeDiskSizeError { get; set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public DiskCapacity()
        {
            // The children are created before any of their fields are written; reversing these
            // steps would dereference null.
            DiskCapacityRate = new DiskCapacityRate();
            DiskCapacitySize = new DiskCapacitySize();

            // Error times start as empty strings rather than null, so a reader gets "" before any
            // time is written.
            DiskCapacityRate.NoticeErrorTime = "";
            DiskCapacityRate.WarningErrorTime = "";
            // The rate fields are doubles starting at 0.0, so only UpdateRateCount being 0
            // separates "never sampled" from a real 0% reading.
            DiskCapacityRate.InitRate = 0;
            DiskCapacityRate.CurrentRate = 0;
            DiskCapacityRate.MaxRate = 0;
            DiskCapacityRate.UpdateRateCount = 0;
            
            // The free-space child is reset the same way, with its sizes as ulong values starting
            // at 0.
            DiskCapacitySize.NoticeErrorTime = "";
            DiskCapacitySize.WarningErrorTime = "";
            DiskCapacitySize.InitSize = 0;
            DiskCapacitySize.CurrentSize = 0;
            DiskCapacitySize.MinSize = 0;
            // UpdateSizeCount starts at 0, like UpdateRateCount, so both children begin with no
            // recorded samples.
            DiskCapacitySize.UpdateSizeCount = 0;
        }
    }
}
