namespace Caltetix.HA.SystemResourceMonitor.ConfigurationFunction
{
    /// <summary>
    /// ページングファイル情報クラスです。
    /// </summary>
    public class PerfOSPagingFile : SRMTableBase
    {
    }
}
