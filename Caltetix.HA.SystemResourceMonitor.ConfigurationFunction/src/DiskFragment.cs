namespace Caltetix.HA.SystemResourceMonitor.ConfigurationFunction
{
    /// <summary>
    /// ドライブフラグメンテーションの解析用クラス
    /// </summary>
    public class DiskFragment : SRMTableBase
    {
        /// <summary>
        /// エラーフラグ（true：異常、false：正常）
        /// </summary>
        public bool ErrorFlag { get; set; }

        /// <summary>
        /// エラーフラグ（true：異常、false：正常）<br />
        /// 監視メソッドの前回呼び出し時の値
        /// </summary>
        public bool OldErrorFlag { get; set; }

        /// <summary>
        /// 障害発生日時（"yyyy/MM/dd_HH:mm:ss"）
        /// </summary>
        public string ErrorTime { get; set; }

        /// <summary>
        /// ディスク使用率
        /// </summary>
        public uint CurrentRate { get; set; }

        /// <summary>
        /// 過去の全ディスク使用率から算出した最大値
        /// </summary>
        public uint MaxRate { get; set; }

        /// <summary>
        /// 取得回数<br />
        /// (初回取得時 = 1、2回目取得時 = 2、…)
        /// </summary>
        public uint UpdateCount { get; set; }
    }
}
