namespace Caltetix.HA.MidBase.Core
{
  /// <summary>
  /// 定義情報のMutexです。
  /// </summary>
  internal static class ConfigurationMutex
  {
    /// <summary>
    /// 定義情報排他のためのMutexです。
    /// </summary>
    internal static object tableAccess = new object();
  }
}
