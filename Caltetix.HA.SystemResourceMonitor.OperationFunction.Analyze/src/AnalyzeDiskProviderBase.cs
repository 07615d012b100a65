/*
 * Provider that implements the disk-analysis factory on top of the shared provider base, so
 * callers holding the factory interface get an IDiskAnalyze built from the disk collection list.
 */
using System.Collections.Generic;

using Caltetix.HA.SystemResourceMonitor;
using Caltetix.HA.SystemResourceMonitor.CommonFunction;

namespace Caltetix.HA.SystemResourceMonitor.OperationFunction
{
    /// <summary>
    /// ディスク解析用プロバイダ
    /// </summary>
    public class AnalyzeDiskProviderBase : Caltetix.HA.MidBase.Provider.ProviderBase, IDiskAnalyzeFactory, Caltetix.HA.MidBase.Provider.IOperationFactory
    {
        /// <summary>
        /// ディスク解析クラスのインスタンスを生成します。
        /// </summary>
        /// <param name="diskCollectList">収集クラスのリスト(ディスク)
        /// </param>
        /// <returns>
        /// ディスク解析クラスのインスタンス
        /// </returns>
        public IDiskAnalyze DiskAnalyze(List<CollectInfo> diskCollectList)
        {
            // Each call builds a new instance, and the list is handed to the constructor as given,
            // with no null or empty check here.
            return new DiskAnalyze(diskCollectList);
        }
    }
}
