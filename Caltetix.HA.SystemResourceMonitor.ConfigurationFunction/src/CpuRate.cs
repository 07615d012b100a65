namespace Caltetix.HA.SystemResourceMonitor.ConfigurationFunction
{
    /// <summary>
    /// CPU使用率の解析情報を保持するクラスです。
    /// </summary>
    public class CpuRate : CommonCpuRate
    {
    }
}
