namespace Caltetix.HA.SystemResourceMonitor.ConfigurationFunction
{
    /// <summary>
    /// スレッド詳細情報クラスです。
    /// </summary>
    public class PerfProcThreadDetailsCostly : SRMTableBase
    {
    }
}
