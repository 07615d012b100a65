namespace Caltetix.HA.SystemResourceMonitor.ConfigurationFunction
{
    /// <summary>
    /// サービス情報クラスです。
    /// </summary>
    public class Service : SRMTableBase
    {
    }
}
