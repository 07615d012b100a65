/*
 * Finds plug-in modules by reflection and hands them out by type through one shared instance. The
 * first GetModules enumeration scans every *.dll in the executing assembly's folder. It creates
 * one instance of each concrete IModule type that has a public parameterless constructor and keeps
 * those whose Load returns true. Later calls reuse that list and only filter it by T.
 */
namespace Caltetix.HA.MidBase.Core
{
  using System;
  using System.Collections.Generic;
  using System.IO;
  using System.Reflection;

  /// <summary>
  /// プラグインフレームです。
  /// </summary>
  /// <remarks>
  /// 自アセンブリと同じフォルダの *.dll からモジュールを検索し、型ごとに一度だけ生成してロードします。
  /// </remarks>
  public class ModuleManager
  {
    /// <summary>
    /// 唯一のインスタンスです。
    /// </summary>
    private static readonly ModuleManager instance = new ModuleManager();

    /// <summary>
    /// ロード済みのモジュールです。
    /// </summary>
    private List<IModule> modules;

    /// <summary>
    /// <see cref="ModuleManager"/>クラスの新しいインスタンスを初期化します。
    /// </summary>
    private ModuleManager()
    {
    }

    /// <summary>
    /// 唯一のインスタンスを取得します。
    /// </summary>
    public static ModuleManager Instance
    {
      get { return instance; }
    }

    /// <summary>
    /// 指定の型のモジュールを返します。
    /// </summary>
    /// <typeparam name="T">モジュールの型です。</typeparam>
    /// <returns>モジュールです。</returns>
    public IEnumerable<T> GetModules<T>() where T : class
    {
      // GetModules is an iterator, so this lock and the first load run only when the caller starts
      // enumerating, not when the method is called. If LoadModules throws, modules stays null and
      // the next enumeration retries the scan.
      lock (this)
      {
        if (this.modules == null)
        {
          this.modules = LoadModules();
        }
      }

      foreach (IModule module in this.modules)
      {
        if (module is T)
        {
          yield return (T)module;
        }
      }
    }

    /// <summary>
    /// 自アセンブリのフォルダの *.dll からモジュールを生成しロードします。
    /// </summary>
    /// <returns>ロードに成功したモジュールです。</returns>
    private static List<IModule> LoadModules()
    {
      var list = new List<IModule>();
      string dir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
      foreach (string file in Directory.GetFiles(dir, "*.dll"))
      {
        Type[] types;
        try
        {
          // A file whose types cannot all be loaded is skipped whole, even if some of its types
          // would have qualified.
          types = Assembly.LoadFrom(file).GetTypes();
        }
        catch (Exception)
        {
          // 読めないアセンブリ(ネイティブ DLL など)はモジュールを持たないものとします。
          continue;
        }

        foreach (Type type in types)
        {
          // GetConstructor(Type.EmptyTypes) only finds public instance constructors, so types with
          // only non-public parameterless constructors are ignored.
          if (type.IsAbstract || !typeof(IModule).IsAssignableFrom(type) || type.GetConstructor(Type.EmptyTypes) == null)
          {
            continue;
          }

          var module = (IModule)Activator.CreateInstance(type);
          if (module.Load())
          {
            list.Add(module);
          }
        }
      }

      return list;
    }
  }
}
