namespace Caltetix.HA.MidBase.Provider
{
    /// <summary>
    /// プロバイダを表すインターフェース
    /// 
    /// [実装クラス]
    /// ・ProviderBase
    /// </summary>
    public interface IProvider
    {
    }
}
