/*
 * Provider that implements the general analysis factory, turning a list of collection results into
 * an IAnalyze object for callers working through the factory interface.
 */
using System.Collections.Generic;

using Caltetix.HA.SystemResourceMonitor;
using Caltetix.HA.SystemResourceMonitor.CommonFunction;

namespace Caltetix.HA.SystemResourceMonitor.OperationFunction
{
    /// <summary>
    /// 解析用プロバイダ
    /// </summary>
    public class AnalyzeProviderBase : Caltetix.HA.MidBase.Provider.ProviderBase, IAnalyzeFactory, Caltetix.HA.MidBase.Provider.IOperationFactory
    {
        /// <summary>
        /// 解析クラスのインスタンスを生成します。
        /// </summary>
        /// <param name="collectList">収集クラスのリスト</param>
        /// <returns>解析クラスのインスタンス</returns>
        public IAnalyze Analyze(List<CollectInfo> collectList)
        {
            // Each call creates a fresh Analyze, and nothing is cached or reused between calls.
            return new Analyze(collectList);
        }
    }
}
