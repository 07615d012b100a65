/*
 * Stores and returns copies of table objects in the shared in-memory store
 * Configuration.ConfigurationInfo, which holds one dictionary per table type name, keyed by
 * Identifier. Each operation works under the ConfigurationMutex.tableAccess lock. Objects are
 * cloned with a shallow MemberwiseClone on the way in and on the way out, so later edits to a
 * caller's instance don't alter stored entries, except through shared referenced members.
 * Configuration.Init must run first, and T's dictionary exists only if Init found T in a scanned
 * assembly.
 */
namespace Caltetix.HA.MidBase.Core
{
  using System;
  using System.Collections.Generic;

  /// <summary>
  /// DaoBaseの雛形クラスです。
  /// </summary>
  /// <typeparam name="T">TableBaseを継承したDaoBaseです。(例:public class Hoge:MidSleeble.Core.DaoBase<Hogehoge>)</typeparam>
  public abstract class DaoBase<T> : IDaoBase<T>
    where T : TableBase
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="DaoBase`1"/> class.
    /// </summary>
    /// <exception cref="ConfigurationNotInit">定義情報が初期化されていません。</exception>
    public DaoBase()
    {
      // 定義情報のテーブルにアクセスできない場合は失格
      if (Configuration.ConfigurationInfo == null)
      {
        // Thrown when Init has not run, because every operation below indexes the shared
        // dictionary.
        throw new ConfigurationNotInit();
      }
    }

    /// <summary>
    /// 定義情報登録テーブルを新規に作成します。
    /// </summary>
    /// <param name="table">作成する定義情報テーブルです。</param>
    /// <exception cref="ArgumentException">登録するテーブルにバグがあります。</exception>
    /// <remarks>
    /// 引数tableのidentifierは参照しません。<br/>
    /// すでにIDが登録されている場合は登録されている定義情報を削除し再度追加します。
    /// </remarks>
    public virtual void Create(T table)
    {
      // The caller's own instance also receives the new identifier, so after Create it can be
      // passed to Update or Delete directly.
      table.Identifier = Guid.NewGuid();
      T obj = table.Clone() as T;
      Type tableType = typeof(T);
      Common.CheckArgument(obj, tableType.Name);

      // アクセス競合を防ぐ処理
      lock (ConfigurationMutex.tableAccess)
      {
        // Update clones again and takes the same lock; a C# lock is reentrant on the same thread,
        // so this nested acquire does not block.
        this.Update(obj);
      }
    }

    /// <summary>
    /// 定義情報登録テーブルを更新します。
    /// </summary>
    /// <param name="table">更新する定義情報テーブルです。</param>
    /// <exception cref="ArgumentException">登録するテーブルにバグがあります。</exception>
    /// <remarks>
    /// 更新対象はテーブルの識別子です。IDが未登録時はCreateと同等処理をします。
    /// </remarks>
    public virtual void Update(T table)
    {
      T obj = table.Clone() as T;
      Type tableType = typeof(T);
      Common.CheckArgument(obj, tableType.Name);

      // アクセス競合を防ぐ処理
      lock (ConfigurationMutex.tableAccess)
      {
        // The indexer assignment inserts or replaces, so an unregistered identifier behaves like a
        // create; a type name Init never registered raises KeyNotFoundException.
        Configuration.ConfigurationInfo[tableType.Name][obj.Identifier] = obj;
      }
    }

    /// <summary>
    /// 指定の識別子の定義情報を取得します。
    /// </summary>
    /// <param name="identifier">定義情報の識別子です。</param>
    /// <returns>定義情報テーブルです。<br/>指定の識別子が存在しない場合はnull</returns>
    public virtual T Read(Guid identifier)
    {
      Type tableType = typeof(T);
      T table;

      try
      {
        lock (ConfigurationMutex.tableAccess)
        {
          // A missing type dictionary and a missing identifier both raise KeyNotFoundException,
          // which is handled below.
          table = Configuration.ConfigurationInfo[tableType.Name][identifier] as T;
          return table.Clone() as T;
        }
      }
      catch (KeyNotFoundException)
      {
        // T is constrained to a class, so default(T) is null.
        return default(T);
      }
    }

    /// <summary>
    /// 定義情報を削除します。
    /// </summary>
    /// <param name="table">削除する定義情報のテーブルです。</param>
    /// <exception cref="ArgumentException">削除するテーブルにバグがあります。</exception>
    public virtual void Delete(T table)
    {
      T obj = table.Clone() as T;
      Type tableType = typeof(T);
      Common.CheckArgument(obj, tableType.Name);

      // アクセス競合を防ぐ処理
      lock (ConfigurationMutex.tableAccess)
      {
        // Remove does nothing for an identifier that isn't stored.
        Configuration.ConfigurationInfo[tableType.Name].Remove(obj.Identifier);
      }
    }

    /// <summary>
    /// すべての定義情報を取得します。
    /// </summary>
    /// <returns>すべての定義情報テーブルです。</returns>
    public virtual IEnumerable<T> Enumerate()
    {
      Type tableType = typeof(T);

      lock (ConfigurationMutex.tableAccess)
      {
        Dictionary<Guid, T> tables = new Dictionary<Guid, T>();
        foreach (Guid item in Configuration.ConfigurationInfo[tableType.Name].Keys)
        {
          T elem = Configuration.ConfigurationInfo[tableType.Name][item] as T;
          tables[item] = elem.Clone() as T;
        }

        // The dictionary is filled with clones under the lock, so the returned values form a
        // snapshot that later writes don't change.
        return tables.Values;
      }
    }

    /// <summary>
    /// すべてのテーブルの情報を削除します。
    /// </summary>
    public virtual void Truncate()
    {
      Type tableType = typeof(T);

      lock (ConfigurationMutex.tableAccess)
      {
        // Only T's entries are cleared; the dictionary for T remains, so later Create and Update
        // calls still find it.
        Configuration.ConfigurationInfo[tableType.Name].Clear();
      }
    }
  }
}
