using Caltetix.HA.MidBase.Provider;

namespace Caltetix.HA.SystemResourceMonitor.OperationFunction
{
    /// <summary>
    /// 収集処理操作を表すインターフェース
    /// </summary>
    public interface ICollect : IOperation
    {
    }
}
