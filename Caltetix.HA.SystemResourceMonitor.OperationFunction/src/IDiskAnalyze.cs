using Caltetix.HA.MidBase.Provider;

namespace Caltetix.HA.SystemResourceMonitor.OperationFunction
{
    /// <summary>
    /// ディスク容量解析処理操作を表すインターフェース
    /// </summary>
    public interface IDiskAnalyze : IOperation
    {
    }
}
