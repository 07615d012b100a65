/*
 * Factory that returns a new Collect instance on each Collect call through ICollectFactory.
 */
using Caltetix.HA.MidBase.Provider;

namespace Caltetix.HA.SystemResourceMonitor.OperationFunction
{
    /// <summary>
    /// 収集コアのファクトリクラスです。
    /// </summary>
    public class CollectCoreBase : ProviderBase, ICollectFactory
    {
        public ICollect Collect()
        {
            return new Collect();
        }
    }
}
