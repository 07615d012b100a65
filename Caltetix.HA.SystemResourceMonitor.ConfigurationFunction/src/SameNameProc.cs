namespace Caltetix.HA.SystemResourceMonitor.ConfigurationFunction
{
    /// <summary>
    /// 同一プロセス起動数情報
    /// </summary>
    public class SameNameProc : CommonLeak
    {
    }
}
