namespace Caltetix.HA.MidBase.Core
{
  using System;

  /// <summary>
  /// 定義情報が初期化されていない場合の例外クラスです。
  /// </summary>
  public class ConfigurationNotInit : Exception
  {
    /// <summary>
    /// <see cref="ConfigurationNotInit"/>クラスの新しいインスタンスを初期化します。
    /// </summary>
    public ConfigurationNotInit()
    {
      // do nothing
    }
  }
}
