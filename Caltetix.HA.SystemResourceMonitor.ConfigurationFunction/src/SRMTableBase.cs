using Caltetix.HA.MidBase.Core;

namespace Caltetix.HA.SystemResourceMonitor.ConfigurationFunction
{
    /// <summary>
    /// SRMの配置マップ抽象クラス
    /// 
    /// テーブル間の違いを抽象化したクラスです
    /// </summary>
    public abstract class SRMTableBase : TableBase
    {
        /// <summary>
        /// 取得日時
        /// </summary>
        public string CollectTime { get; protected set; }
    }
}
