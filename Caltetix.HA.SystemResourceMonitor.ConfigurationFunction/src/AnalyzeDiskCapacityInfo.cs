/*
 * Holds one drive's capacity analysis record: a drive letter, a resource name and a DiskCapacity
 * object. The constructor puts the record's fields and flags into a known starting state.
 */
namespace Caltetix.HA.SystemResourceMonitor.ConfigurationFunction
{
    /// <summary>
    /// ドライブ容量情報
    /// </summary>
    public class AnalyzeDiskCapacityInfo : SRMTableBase
    {
        /// <summary>
        /// ドライブレター
        /// </summary>
        public string DriveLetter { get; set; }

        /// <summary>
        /// ドライブ容量使用率・空き容量の解析用クラス
        /// </summary>
        public DiskCapacity DiskCapacity { get; set; }

        /// <summary>
        /// 解析結果(true：解析完了、false：解析未完了)
        /// </summary>
        public bool AnalyzeStatus { get; set; }
        /// <summary>
        /// ディスク名
        /// </summary>
        public string ResourceName { get; set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public AnalyzeDiskCapacityInfo()
        {
            DriveLetter = "";
            // CollectTime has a protected setter in SRMTableBase, so only a derived class such as
            // this one can start it as an empty string.
            CollectTime = "";
            AnalyzeStatus = false;
            // DiskCapacity's own constructor already resets its rate and size children, so only
            // the DiskCapacity-level fields are set below.
            DiskCapacity = new DiskCapacity();
            DiskCapacity.ErrorFlag = 0;
            DiskCapacity.OldErrorFlag = 0;
            // Without this line DriveFormat would stay null, because DiskCapacity's constructor
            // does not set it.
            DiskCapacity.DriveFormat = "";
            DiskCapacity.DiskInvalidCount = 0;
            DiskCapacity.SgRateWarningStatus = false;
            DiskCapacity.SgRateNoticeStatus = false;
            DiskCapacity.SgSizeWarningStatus = false;
            DiskCapacity.SgSizeNoticeStatus = false;
            DiskCapacity.SgNoticeDiskSizeError = false;
            DiskCapacity.SgWarningDiskSizeError = false;
        }
    }
}
