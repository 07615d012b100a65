namespace Caltetix.HA.SystemResourceMonitor.ConfigurationFunction
{
    /// <summary>
    /// ドライブ容量使用率の解析用クラス
    /// </summary>
    public class DiskCapacityRate : SRMTableBase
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
        /// ディスク使用率の正常時の値<br/>
        /// 初回に取得したディスク使用率
        /// </summary>
        public double InitRate { get; set; }

        /// <summary>
        /// 前回監視したディスク使用率
        /// </summary>
        public double CurrentRate { get; set; }

        /// <summary>
        /// ディスク使用率の最大値
        /// </summary>
        public double MaxRate { get; set; }

        /// <summary>
        /// ディスク使用率の取得回数
        /// </summary>
        public uint UpdateRateCount { get; set; }
    }
}
