namespace Caltetix.HA.SystemResourceMonitor.ConfigurationFunction
{
    /// <summary>
    /// ファイルリーク情報
    /// </summary>
    public class FileLeak : CommonLeak
    {
    }
}
