namespace Caltetix.HA.SystemResourceMonitor.Analyze
{
    /// <summary>
    /// ディスク容量監視異常フラグ（ビット）
    /// </summary>
    public enum DiskCapaErrorFlag : uint
    {
        /// <summary>
        /// 使用率 注意
        /// </summary>
        RATE_NOTICE = 1,
        /// <summary>
        /// 使用率 警告
        /// </summary>
        RATE_WARNING = 2,
        /// <summary>
        /// 空き容量 注意
        /// </summary>
        SIZE_NOTICE = 4,
        /// <summary>
        /// 空き容量 警告
        /// </summary>
        SIZE_WARNING = 8
    }
}
