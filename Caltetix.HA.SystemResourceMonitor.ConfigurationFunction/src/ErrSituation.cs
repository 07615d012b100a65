namespace Caltetix.HA.SystemResourceMonitor.ConfigurationFunction
{
    /// <summary>
    /// システム異常トリガー情報
    /// </summary>
    public class ErrSituation : SRMTableBase
    {
        /// <summary>
        /// ドライブ容量対象disk確認用フラグ(0：対象ではない、1：対象)
        /// </summary>
        public bool ErrorFlag { get; set; }

        /// <summary>
        /// ドライブ容量対象disk確認用フラグ前回値(0：対象ではない、1：対象)<br />
        /// 監視メソッドの前回呼び出し時の値
        /// </summary>
        public bool OldErrorFlag { get; set; }
    }
}
