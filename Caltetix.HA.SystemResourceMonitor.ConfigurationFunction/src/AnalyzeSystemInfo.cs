/*
 * Groups a server's memory, swap and CPU analysis objects under one resource name, and isError
 * merges their error flags into one answer.
 */
namespace Caltetix.HA.SystemResourceMonitor.ConfigurationFunction
{
    /// <summary>
    /// 監視対象サーバのメモリ使用量、スワップ使用量、CPU使用率を保持するクラスです
    /// </summary>
    public class AnalyzeSystemInfo : SRMTableBase
    {
        /// <summary>
        /// システムメモリ情報
        /// </summary>
        public SystemMemoryInfo SystemMemoryInfo { get; set; }

        /// <summary>
        /// システムスワップ情報
        /// </summary>
        public SystemSwapInfo SystemSwapInfo { get; set; }

        /// <summary>
        /// システムCPU情報
        /// </summary>
        public SystemCpuInfo SystemCpuInfo { get; set; }

        /// <summary>
        /// 資源名
        /// </summary>
        public string ResourceName { get; set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public AnalyzeSystemInfo()
        {
            // All three children are created here, so isError reads no null unless a caller later
            // assigns null through the public setters.
            SystemMemoryInfo = new SystemMemoryInfo();
            SystemSwapInfo = new SystemSwapInfo();
            SystemCpuInfo = new SystemCpuInfo();
        }

        /// <summary>
        /// エラーフラグを取得
        /// </summary>
        /// <returns>エラーフラグの値（1：監視エラー、0：正常）</returns>
        public bool isError()
        {
            // The non-short-circuit | is true if any flag is true; for example, memory false, swap
            // true and CPU false gives true.
            return (SystemMemoryInfo.ErrorFlag | SystemSwapInfo.ErrorFlag | SystemCpuInfo.ErrorFlag);
        }
    }
}
