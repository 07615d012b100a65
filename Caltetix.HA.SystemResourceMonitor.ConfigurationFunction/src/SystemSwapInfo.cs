namespace Caltetix.HA.SystemResourceMonitor.ConfigurationFunction
{
    /// <summary>
    /// システムスワップ情報クラス
    /// </summary>
    public class SystemSwapInfo : CommonLeak
    {
        /// <summary>
        /// スワップの総サイズ
        /// </summary>
        public ulong TotalSize { get; set; }
    }
}
