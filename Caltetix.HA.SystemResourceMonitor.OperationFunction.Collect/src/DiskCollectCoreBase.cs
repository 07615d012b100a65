/*
 * Serves as the ProviderBase-derived factory behind IDiskCollectFactory, giving callers disk
 * capacity collectors through CollectDiskCapacity.
 */
using Caltetix.HA.MidBase.Provider;

namespace Caltetix.HA.SystemResourceMonitor.OperationFunction
{
    /// <summary>
    /// ディスク容量収集コアのファクトリクラスです。
    /// </summary>
    public class DiskCollectCoreBase : ProviderBase, IDiskCollectFactory
    {
        /// <summary>
        /// 呼び出しごとに新しい DiskCollect を返します。
        /// </summary>
        public IDiskCollect CollectDiskCapacity()
        {
            // Nothing is cached here, so each caller owns the returned collector.
            return new DiskCollect();
        }
    }
}
