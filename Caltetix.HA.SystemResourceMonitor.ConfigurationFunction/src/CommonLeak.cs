namespace Caltetix.HA.SystemResourceMonitor.ConfigurationFunction
{
    /// <summary>
    /// メモリリーク情報
    /// </summary>
    public class CommonLeak : SRMTableBase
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
        /// メモリ使用量
        /// </summary>
        public ulong CurrentSize { get; set; }

        /// <summary>
        /// 起動直後（1回目取得時）のメモリ使用量
        /// 参考情報
        /// </summary>
        public ulong InitSize { get; set; }

        /// <summary>
        /// 過去の全メモリ使用量から算出した最大値
        /// </summary>
        public ulong MaxSize { get; set; }

        /// <summary>
        /// メモリ使用量の初期化可能回数
        /// 起動時にプロセスのメモリモニタ監視時間の閾値から計算する
        /// </summary>
        public uint UpdateCount { get; set; }
    }
}
