namespace Caltetix.HA.SystemResourceMonitor.ConfigurationFunction
{
    /// <summary>
    /// システムCPU情報クラス
    /// </summary>
    public class SystemCpuInfo : CommonCpuRate
    {
        /// <summary>
        /// 過去の全CPU使用率から算出した平均値
        /// </summary>
        public uint CpuUtilizationAve { get; set; }

        /// <summary>
        /// 過去の全CPU使用率から算出した標準偏差
        /// </summary>
        public double CpuUtilizationStdev { get; set; }

        /// <summary>
        /// サーバのCPUコア数
        /// </summary>
        public uint CPUCount { get; set; }
    }
}
