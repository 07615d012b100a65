namespace Caltetix.HA.MidBase.Core
{
  using System;
  using System.Collections.Generic;
  using System.IO;
  using System.Reflection;

  /// <summary>
  /// 定義情報保存クラスです。
  /// </summary>
  /// <remarks>
  /// 注意!このクラスのインスタンスは定義情報登録テーブルが所属するモジュールより生成してください。<br/>
  /// 定義情報登録テーブルが所属するモジュールは定義情報登録テーブルを継承している限りアセンブリの場所について制約を受けません。<br/>
  /// </remarks>
  [Serializable]
  public class Configuration
  {
    /// <summary>
    /// 定義情報です。
    /// </summary>
    /// <remarks>
    /// インデックスはインタフェース名です。内部属性とします。
    /// </remarks>
    internal static Dictionary<string, Dictionary<Guid, ITable>> ConfigurationInfo;

    /// <summary>
    /// <see cref="Configuration"/>クラスの新しいインスタンスを初期化します。
    /// </summary>
    private Configuration()
    {
      // インスタンスは生成しません。
    }

    /// <summary>
    /// 定義情報を初期化します。
    /// </summary>
    /// <remarks>
    /// 定義情報を使用する前にかならず実行してください。<br/>
    /// 初期化しているかどうか確認できるプロパティは定義情報です。
    /// </remarks>
    public static void Init()
    {
      // A new dictionary replaces any earlier one, so calling Init again drops every stored
      // record. Until this line first runs, DaoBase constructors throw ConfigurationNotInit.
      Configuration.ConfigurationInfo = new Dictionary<string, Dictionary<Guid, ITable>>();
      foreach (string file in GetLoadable())
      {
        // Only the executing assembly's folder is scanned. A file that is not a managed assembly
        // (a native library) is skipped.
        Assembly assembly;
        try
        {
          assembly = Assembly.LoadFrom(file);
        }
        catch (BadImageFormatException)
        {
          continue;
        }
        foreach (var table in Configuration.GetTableFromAssembly(assembly))
        {
          // The key is the short type name without its namespace. Two table types with the same
          // name in different namespaces or assemblies therefore share one bucket, and the first
          // one seen creates it.
          if (!Configuration.ConfigurationInfo.ContainsKey(table.Name))
          {
            Configuration.ConfigurationInfo[table.Name] = new Dictionary<Guid, ITable>();
          }
        }
      }
    }

    /// <summary>
    /// 読み込み対象のファイルを返します。
    /// </summary>
    /// <returns>読み込み対象のファイルのパスです。</returns>
    private static string[] GetLoadable()
    {
      string dir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
      // The search covers the top folder only; subfolders are not included.
      return Directory.GetFiles(dir, "*.dll");
    }

    /// <summary>
    /// 指定のアセンブリから定義情報を検索し列挙型で返します。
    /// </summary>
    /// <param name="assembly">検索するアセンブリです。</param>
    /// <returns>イテレータです。</returns>
    private static IEnumerable<Type> GetTableFromAssembly(Assembly assembly)
    {
      Type[] types;
      try
      {
        types = assembly.GetTypes();
      }
      catch (ReflectionTypeLoadException e)
      {
        // 依存先が無い型は読めないので、読めた型だけを対象にする
        types = e.Types;
      }
      foreach (var elem in types)
      {
        if (elem != null && Configuration.IsValidTable(elem, typeof(ITable)))
        {
          yield return elem;
        }
      }
    }

    /// <summary>
    /// 正常に読める定義情報かどうか判定を行います。
    /// </summary>
    /// <param name="elem">判定する型です。</param>
    /// <param name="baseInterface">実装しているかどうか判定する際の基底Interfaceです。</param>
    /// <returns>true:正しく読める定義情報|false:正しく読めない定義情報</returns>
    private static bool IsValidTable(Type elem, Type baseInterface)
    {
      // Abstract types are skipped, which is why TableBase itself never gets a bucket.
      if (elem.IsAbstract)
      {
        return false;
      }

      if (!IsImplemented(elem, baseInterface))
      {
        return false;
      }

      return true;
    }

    /// <summary>
    /// 実装しているかどうか判定を行います。
    /// </summary>
    /// <param name="elem">判定する型です。</param>
    /// <param name="baseInterface">実装しているかどうか判定する際の基底Interfaceです。</param>
    /// <returns>true:実装している|false:実装していない</returns>
    private static bool IsImplemented(Type elem, Type baseInterface)
    {
      // GetInterfaces also lists interfaces inherited through base classes, so subclasses of
      // TableBase match through ITable.
      foreach (var ifc in elem.GetInterfaces())
      {
        if (ifc == baseInterface)
        {
          return true;
        }
      }

      return false;
    }
  }
}
