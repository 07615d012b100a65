namespace Caltetix.HA.SystemResourceMonitor.ConfigurationFunction
{
    /// <summary>
    /// プロセスアドレス空間情報クラスです。
    /// </summary>
    public class PerfProcProcessAddressSpaceCostly : SRMTableBase
    {
    }
}
