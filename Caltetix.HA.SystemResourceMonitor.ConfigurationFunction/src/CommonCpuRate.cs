namespace Caltetix.HA.SystemResourceMonitor.ConfigurationFunction
{
    /// <summary>
    /// CPU使用率の解析情報を保持するクラスです。
    /// </summary>
    public class CommonCpuRate : SRMTableBase
    {
        /// <summary>
        /// エラーフラグ（1：異常、0：正常）
        /// </summary>
        public bool ErrorFlag { get; set; }

        /// <summary>
        /// エラーフラグ（1：異常、0：正常）
        /// 監視メソッドの前回呼び出し時の値
        /// </summary>
        public bool OldErrorFlag { get; set; }

        /// <summary>
        /// 障害発生日時（"yyyy/MM/dd_HH:mm:ss"）
        /// </summary>
        public string ErrorTime { get; set; }

        /// <summary>
        /// CPU使用率
        /// </summary>
        public uint CpuUtilization { get; set; }

        /// <summary>
        /// 過去の全CPU使用率から算出した最大値
        /// </summary>
        public uint CpuUtilizationMax { get; set; }

        /// <summary>
        /// 取得回数<br />
        /// (初回取得時 = 1、2回目取得時 = 2、…)
        /// </summary>
        public uint UpdateCount { get; set; }
    }
}
