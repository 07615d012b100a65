using Caltetix.HA.MidBase.Provider;

namespace Caltetix.HA.SystemResourceMonitor.OperationFunction
{
    /// <summary>
    /// 対処処理操作を表すインターフェース
    /// </summary>
    public interface IAction : IOperation
    {
    }
}
