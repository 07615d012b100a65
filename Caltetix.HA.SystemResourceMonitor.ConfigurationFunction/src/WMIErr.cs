namespace Caltetix.HA.SystemResourceMonitor.ConfigurationFunction
{
    /// <summary>
    /// WMIクラスごとの取得エラー情報クラスです。
    /// </summary>
    public class WMIErr : SRMTableBase
    {
        /// <summary> WMIクラス名 </summary>
        public string WmiClassName { get; set; }

        /// <summary> エラー状態 </summary>
        public ErrSituation ErrSituation { get; set; }

        /// <summary> 連続エラー回数 </summary>
        public uint WmiErrCount { get; set; }

        /// <summary> 取得終了フラグ（ErrorWMIReturnCodeのエラーが発生した） </summary>
        public bool EndFlag { get; set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public WMIErr()
        {
            ErrSituation = new ErrSituation();
        }
    }
}
