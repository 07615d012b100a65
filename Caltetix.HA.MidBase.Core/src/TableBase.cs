namespace Caltetix.HA.MidBase.Core
{
  using System;

  /// <summary>
  /// 定義情報登録テーブルの雛形クラスです。
  /// </summary>
  [Serializable]
  public abstract class TableBase : ITable, ICloneable
  {
    /// <summary>
    /// Gets or sets the identifier.
    /// </summary>
    public Guid Identifier
    {
      get;
      internal set;
    }

    /// <summary>
    /// テーブルをクローンします。
    /// </summary>
    /// <returns>クローンされたオブジェクトです。</returns>
    public object Clone()
    {
      // 原則このクローンで問題
      return this.MemberwiseClone();
    }
  }
}
