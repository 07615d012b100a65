namespace Caltetix.HA.SystemResourceMonitor.ConfigurationFunction
{
    /// <summary>
    /// スレッドリーク情報クラス
    /// </summary>
    public class ThreadLeak : CommonLeak
    {
    }
}
