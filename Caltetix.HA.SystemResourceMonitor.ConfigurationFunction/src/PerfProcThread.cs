namespace Caltetix.HA.SystemResourceMonitor.ConfigurationFunction
{
    /// <summary>
    /// スレッド情報クラスです。
    /// </summary>
    public class PerfProcThread : SRMTableBase
    {
    }
}
