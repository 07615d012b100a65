using System;
using System.Collections.Generic;
using Caltetix.HA.MidBase;
using Caltetix.HA.MidBase.Provider;
using Caltetix.HA.SystemResourceMonitor.CommonFunction;
using Caltetix.HA.SystemResourceMonitor.ConfigurationFileFunction;

namespace Caltetix.HA.SystemResourceMonitor.OperationFunction
{
    /// <summary>
    /// 操作を作成するクラスのファクトリーです。
    /// </summary>
    public class SRMOperationFactory : OperationFactory
    {
        /// <summary>
        /// <see cref="IAction"/> クラスの新しいインスタンスを作成します。
        /// </summary>
        /// <param name="analyzeResult">解析処理の結果</param>
        /// <param name="analyzeSystemResult">システムの解析結果 真=異常 偽=正常に監視対象のパスを取得できた。</param>
        /// <param name="analyzeDiskResult">ディスクの解析処理の結果</param>
        /// <param name="analyzeDiskCapacityResult">ディスクの容量解析処理の結果</param>
        /// <param name="haSrmAnalyzeConfig">HA-システム資源監視設定ファイルパラメーター</param>
        /// <returns>
        /// 新しい <see cref="IAction"/> オブジェクト。
        /// </returns>
        public static IAction Action(List<AnalyzeResult> analyzeResult, bool analyzeSystemResult, List<AnalyzeDiskResult> analyzeDiskResult, List<AnalyzeDiskResult> analyzeDiskCapacityResult, HaSrmAnalyze haSrmAnalyzeConfig)
        {
            // The four analysis results and the config are captured by the lambda and passed to
            // the provider unchanged, so the provider receives the caller's own list objects, and
            // any change it makes to them is visible to the caller. The flag keeps its sense of
            // true meaning abnormal; it is not inverted here.
            return CreateOperation<IActionFactory, IAction>(factory => factory.Action(analyzeResult, analyzeSystemResult, analyzeDiskResult, analyzeDiskCapacityResult, haSrmAnalyzeConfig));
        }

        /// <summary> 
        /// <see cref="IAnalyze"/> クラスの新しいインスタンスを作成します。
        /// </summary>
        /// <param name="collectList">収集処理の結果</param>
        /// <returns>
        /// 新しい <see cref="IAnalyze"/> オブジェクト。
        /// </returns>
        public static IAnalyze Analyze(List<CollectInfo> collectList)
        {
            // Analysis yields a single object built from an IAnalyzeFactory, unlike collection,
            // which yields an array. Changing this to the plural helper would change the return
            // type and every caller that expects one analyzer.
            return CreateOperation<IAnalyzeFactory, IAnalyze>(factory => factory.Analyze(collectList));
        }

        /// <summary> 
        /// <see cref="IDiskAnalyze"/> クラスの新しいインスタンスを作成します。
        /// </summary>
        /// <param name="diskCollectList">ディスク収集処理の結果</param>
        /// <returns>
        /// 新しい <see cref="IDiskAnalyze"/> オブジェクト。
        /// </returns>
        public static IDiskAnalyze DiskAnalyze(List<CollectInfo> diskCollectList)
        {
            // Disk analysis takes its own collected list, separate from the resource list given to
            // Analyze. Passing the wrong list compiles, because both are List<CollectInfo>, so the
            // pairing must be kept by hand.
            return CreateOperation<IDiskAnalyzeFactory, IDiskAnalyze>(factory => factory.DiskAnalyze(diskCollectList));
        }

        /// <summary>
        /// <see cref="ICollect"/> クラスの新しいインスタンスを作成します。
        /// </summary>
        /// <returns>
        /// 新しい <see cref="ICollect"/> オブジェクト。
        /// </returns>
        public static ICollect[] Collect()
        {
            // Collection uses the plural helper and returns an array, so a cycle can hold collect
            // steps from more than one provider. Callers must loop over the array rather than
            // assume exactly one element.
            return CreateOperations<ICollectFactory, ICollect>(factory => factory.Collect());
        }

        /// <summary> 
        /// <see cref="IDiskCollect"/> クラスの新しいインスタンスを作成します。
        /// </summary>
        /// <returns>
        /// 新しい <see cref="IDiskCollect"/> オブジェクト。
        /// </returns>
        public static IDiskCollect[] CollectDiskCapacity()
        {
            // This follows the same array form as Collect, but the factory method is named
            // CollectDiskCapacity rather than Collect. Providers must implement
            // IDiskCollectFactory, not ICollectFactory, for their steps to be picked up here.
            return CreateOperations<IDiskCollectFactory, IDiskCollect>(factory => factory.CollectDiskCapacity());
        }
    }

    /// <summary>
    /// <see cref="IAction"/> クラスのオブジェクトを作成するクラスを表すインターフェースです。
    /// </summary>
    public interface IActionFactory : IOperationFactory
    {
        /// <summary>
        /// <see cref="IAction"/> オブジェクトを作成します。
        /// </summary>
        /// <param name="analyzeResult">解析処理の結果</param>
        /// <param name="analyzeSystemResult">システムの解析結果 真=異常 偽=正常に監視対象のパスを取得できた。</param>
        /// <param name="analyzeDiskResultList">ディスクの解析処理の結果</param>
        /// <param name="analyzeDiskCapacityResultList">ディスクの容量解析処理の結果</param>
        /// <param name="haSrmAnalyzeConfig">HA-システム資源監視設定ファイルパラメーター</param>
        /// <returns>
        /// 新しい <see cref="IAction"/> オブジェクト。
        /// </returns>
        IAction Action(List<AnalyzeResult> analyzeResult, bool analyzeSystemResult, List<AnalyzeDiskResult> analyzeDiskResultList, List<AnalyzeDiskResult> analyzeDiskCapacityResultList, HaSrmAnalyze haSrmAnalyzeConfig);
    }

    /// <summary> 
    /// <see cref="IAnalyze"/> クラスのオブジェクトを作成するクラスを表すインターフェースです。
    /// </summary>
    public interface IAnalyzeFactory : IOperationFactory
    {
        /// <summary>
        /// <see cref="IAnalyze"/> オブジェクトを作成します。
        /// </summary>
        /// <param name="collectList">収集処理の結果</param>
        /// <returns>
        /// 新しい <see cref="IAnalyze"/> オブジェクト。
        /// </returns>
        IAnalyze Analyze(List<CollectInfo> collectList);
    }

    /// <summary> 
    /// <see cref="IDiskAnalyze"/> クラスのオブジェクトを作成するクラスを表すインターフェースです。
    /// </summary>
    public interface IDiskAnalyzeFactory : IOperationFactory
    {
        /// <summary>
        /// <see cref="IDiskAnalyze"/> オブジェクトを作成します。
        /// </summary>
        /// <param name="diskCollectList">ディスク収集処理の結果</param>
        /// <returns>
        /// 新しい <see cref="IDiskAnalyze"/> オブジェクト。
        /// </returns>
        IDiskAnalyze DiskAnalyze(List<CollectInfo> diskCollectList);
    }

    /// <summary>
    /// <see cref="ICollect"/> クラスのオブジェクトを作成するクラスを表すインターフェースです。
    /// </summary>
    public interface ICollectFactory : IOperationFactory
    {
        /// <summary>
        /// <see cref="ICollect"/> オブジェクトを作成します。
        /// </summary>
        /// <returns>
        /// 新しい <see cref="ICollect"/> オブジェクト。
        /// </returns>
        ICollect Collect();
    }

    /// <summary> 
    /// <see cref="IDiskCollect"/> クラスのオブジェクトを作成するクラスを表すインターフェースです。
    /// </summary>
    public interface IDiskCollectFactory : IOperationFactory
    {
        /// <summary>
        /// <see cref="IDiskCollect"/> オブジェクトを作成します。
        /// </summary>
        /// <returns>
        /// 新しい <see cref="IDiskCollect"/> オブジェクト。
        /// </returns>
        IDiskCollect CollectDiskCapacity();
    }
}
