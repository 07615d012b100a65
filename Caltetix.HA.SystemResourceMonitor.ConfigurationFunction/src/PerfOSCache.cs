namespace Caltetix.HA.SystemResourceMonitor.ConfigurationFunction
{
    /// <summary>
    /// キャッシュ情報クラスです。
    /// </summary>
    public class PerfOSCache : SRMTableBase
    {
    }
}
