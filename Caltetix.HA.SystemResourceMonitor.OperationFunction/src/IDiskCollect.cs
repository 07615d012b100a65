using Caltetix.HA.MidBase.Provider;

namespace Caltetix.HA.SystemResourceMonitor.OperationFunction
{
    /// <summary>
    /// ディスク容量収集処理操作を表すインターフェース
    /// </summary>
    public interface IDiskCollect : IOperation
    {
    }
}
