namespace Caltetix.HA.SystemResourceMonitor.ConfigurationFunction
{
    /// <summary>
    /// メモリリーク情報クラス
    /// </summary>
    public class MemoryLeak : CommonLeak
    {
    }
}
