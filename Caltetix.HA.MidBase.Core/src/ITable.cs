namespace Caltetix.HA.MidBase.Core
{
  /// <summary>
  /// 定義情報登録テーブルを表すインタフェースです。
  /// </summary>
  public interface ITable
  {
  }
}
