using Caltetix.HA.MidBase.Provider;

namespace Caltetix.HA.SystemResourceMonitor.OperationFunction
{
    /// <summary>
    /// 解析処理操作を表すインターフェース
    /// </summary>
    public interface IAnalyze : IOperation
    {
    }
}
