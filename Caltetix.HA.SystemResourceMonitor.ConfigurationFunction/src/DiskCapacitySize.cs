namespace Caltetix.HA.SystemResourceMonitor.ConfigurationFunction
{
    /// <summary>
    /// ドライブ空き容量の解析用クラス
    /// </summary>
    public class DiskCapacitySize : SRMTableBase
    {
        /// <summary>
        /// 注意レート監視(25%、20%、15%、…)の閾値到達日時（"yyyy/MM/dd_HH:mm:ss"）
        /// </summary>
        public string NoticeErrorTime { get; set; }

        /// <summary>
        /// 警報レート監視(%)の閾値到達日時（"yyyy/MM/dd_HH:mm:ss"）
        /// </summary>
        public string WarningErrorTime { get; set; }

        /// <summary>
        /// ドライブ空き容量の正常時の値<br/>
        /// 初回に取得したドライブ空き容量
        /// </summary>
        public ulong InitSize { get; set; }

        /// <summary>
        /// 前回監視したドライブ空き容量
        /// </summary>
        public ulong CurrentSize { get; set; }

        /// <summary>
        /// ドライブ空き容量の最小値
        /// </summary>
        public ulong MinSize { get; set; }

        /// <summary>
        /// ドライブ空き容量の取得回数
        /// </summary>
        public uint UpdateSizeCount { get; set; }
    }
}
