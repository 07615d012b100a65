namespace Caltetix.HA.SystemResourceMonitor.ConfigurationFunction
{
    /// <summary>
    /// システムメモリ情報クラス
    /// </summary>
    public class SystemMemoryInfo : CommonLeak
    {
        /// <summary>
        /// 物理メモリの総サイズ
        /// </summary>
        public ulong TotalSize { get; set; }
    }
}
