namespace Caltetix.HA.SystemResourceMonitor.ConfigurationFunction
{
    /// <summary>
    /// ドライブフラグメンテーション情報
    /// </summary>
    public class AnalyzeDiskInfo : SRMTableBase
    {
        /// <summary>
        /// ドライブレター
        /// </summary>
        public string DriveLetter { get; set; }

        /// <summary>
        /// ドライブフラグメンテーションの解析用クラス
        /// </summary>
        public DiskFragment DiskFragment { get; set; }

        /// <summary>
        /// ディスク名
        /// </summary>
        public string ResourceName { get; set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public AnalyzeDiskInfo()
        {
            // Created up front so callers can read DiskFragment without a null check.
            DiskFragment = new DiskFragment();
        }
    }
}
