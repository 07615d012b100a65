namespace Caltetix.HA.SystemResourceMonitor.ConfigurationFunction
{
    /// <summary>
    /// システムメモリ情報クラス
    /// </summary>
    public class SystemMemoryInfo : CommonLeak
    {
    }
}
