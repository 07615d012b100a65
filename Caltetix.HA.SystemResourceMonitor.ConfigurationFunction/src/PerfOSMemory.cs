namespace Caltetix.HA.SystemResourceMonitor.ConfigurationFunction
{
    /// <summary>
    /// メモリ情報クラスです。
    /// </summary>
    public class PerfOSMemory : SRMTableBase
    {
    }
}
