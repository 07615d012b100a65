namespace Caltetix.HA.SystemResourceMonitor.ConfigurationFunction
{
    /// <summary>
    /// プロセス情報
    /// </summary>
    public class AnalyzeProcessInfo : SRMTableBase
    {
        /// <summary>
        /// プロセスID
        /// </summary>
        public uint Processid { get; set; }

        /// <summary>
        /// プロセス名
        /// </summary>
        public string ProcessName { get; set; }

        /// <summary>
        /// プロセスフルパス
        /// </summary>
        public string ProcessFullName { get; set; }

        /// <summary>
        /// プロセス起動時の引数
        /// </summary>
        public string ProcessArgument { get; set; }

        /// <summary>
        /// プロセス起動時間
        /// </summary>
        public string CreationDate { get; set; }

        /// <summary>
        /// メモリリーク解析用クラス
        /// </summary>
        public MemoryLeak MemoryLeak { get; set; }

        /// <summary>
        /// ファイルリーク解析用クラス
        /// </summary>
        public FileLeak FileLeak { get; set; }

        /// <summary>
        /// スレッドリーク解析用クラス
        /// </summary>
        public ThreadLeak ThreadLeak { get; set; }

        /// <summary>
        /// プロセスのCPU使用率解析用クラス
        /// </summary>
        public CpuRate CpuRate { get; set; }

        /// <summary>
        /// 同一プロセス起動数解析用クラス
        /// </summary>
        public SameNameProc SameNameProc { get; set; }

        /// <summary>
        /// プロセス名
        /// </summary>
        public string ResourceName { get; set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public AnalyzeProcessInfo()
        {
            // All five analysis parts are created here because isError dereferences each one;
            // replacing any with null makes isError throw.
            MemoryLeak = new MemoryLeak();
            FileLeak = new FileLeak();
            ThreadLeak = new ThreadLeak();
            CpuRate = new CpuRate();
            SameNameProc = new SameNameProc();
        }

        /// <summary>
        /// エラーフラグを取得
        /// </summary>
        /// <returns>エラーフラグの値（1：監視エラー、0：正常）</returns>
        public bool isError()
        {
            // Non-short-circuit OR of all five flags: the process counts as in error if any single
            // analysis reports an error.
            return (MemoryLeak.ErrorFlag | FileLeak.ErrorFlag | ThreadLeak.ErrorFlag| CpuRate.ErrorFlag | SameNameProc.ErrorFlag);
        }
    }
}
