namespace Caltetix.HA.SystemResourceMonitor.ConfigurationFileFunction
{
    /// <summary>
    /// 設定情報クラスを表すインタフェースです。
    /// </summary>
    public interface IConfig
    {
    }
}
