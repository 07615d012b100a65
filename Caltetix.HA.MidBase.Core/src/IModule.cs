namespace Caltetix.HA.MidBase.Core
{
  using System;

  /// <summary>
  /// プラグインフレームが読み込むモジュールを表すインタフェースです。
  /// </summary>
  public interface IModule
  {
    /// <summary>
    /// 名前です。
    /// </summary>
    string Name { get; }

    /// <summary>
    /// バージョンです。
    /// </summary>
    Version Version { get; }

    /// <summary>
    /// ロードします。
    /// </summary>
    /// <returns>true:成功|false:失敗</returns>
    bool Load();

    /// <summary>
    /// アンロードします。
    /// </summary>
    /// <returns>true:成功|false:失敗</returns>
    bool Unload();
  }
}
