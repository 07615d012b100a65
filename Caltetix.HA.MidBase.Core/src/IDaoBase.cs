namespace Caltetix.HA.MidBase.Core
{
  using System;
  using System.Collections.Generic;

  /// <summary>
  /// DaoBaseの雛形クラスです。
  /// </summary>
  /// <typeparam name="T">TableBaseを継承したDaoBaseです。(例:public class Hoge : IDaoBase&lt;Hogehoge&gt;)</typeparam>
  public interface IDaoBase<T>
  {
    /// <summary>
    /// 定義情報登録テーブルを新規に作成します。
    /// </summary>
    /// <param name="table">作成する定義情報テーブルです。</param>
    /// <exception cref="ArgumentException">登録するテーブルにバグがあります。</exception>
    /// <remarks>
    /// 引数tableのidentifierは参照しません。<br/>
    /// すでにIDが登録されている場合は登録されている定義情報を削除し再度追加します。
    /// </remarks>
    void Create(T table);

    /// <summary>
    /// 定義情報登録テーブルを更新します。
    /// </summary>
    /// <param name="table">更新する定義情報テーブルです。</param>
    /// <exception cref="ArgumentException">登録するテーブルにバグがあります。</exception>
    /// <remarks>
    /// 更新対象はテーブルの識別子です。IDが未登録時はCreateと同等処理をします。
    /// </remarks>
    void Update(T table);

    /// <summary>
    /// 指定の識別子の定義情報を取得します。
    /// </summary>
    /// <param name="identifier">定義情報の識別子です。</param>
    /// <returns>定義情報テーブルです。<br/>指定の識別子が存在しない場合はnull</returns>
    T Read(Guid identifier);

    /// <summary>
    /// 定義情報を削除します。
    /// </summary>
    /// <param name="table">削除する定義情報のテーブルです。</param>
    /// <exception cref="ArgumentException">削除するテーブルにバグがあります。</exception>
    void Delete(T table);

    /// <summary>
    /// すべての定義情報を取得します。
    /// </summary>
    /// <returns>すべての定義情報テーブルです。</returns>
    IEnumerable<T> Enumerate();
  }
}
