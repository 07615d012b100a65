namespace Caltetix.HA.MidBase.Provider
{
    /// <summary>
    /// 処理操作(IOperation)を作成するファクトリーを表すインターフェース
    /// </summary>
    public interface IOperationFactory
    {
    }
}
