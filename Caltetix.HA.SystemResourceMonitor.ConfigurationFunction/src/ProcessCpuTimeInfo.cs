namespace Caltetix.HA.SystemResourceMonitor.ConfigurationFunction
{
    /// <summary>
    /// プロセスCPU使用率計算用の前回CPU時間情報クラスです。
    /// </summary>
    public class ProcessCpuTimeInfo : SRMTableBase
    {
        /// <summary> プロセスID </summary>
        public uint ProcessId { get; set; }

        /// <summary> 名前（短縮表記） </summary>
        public string Caption { get; set; }

        /// <summary> プロセスフルパス </summary>
        public string ProcessFullName { get; set; }

        /// <summary> プロセス起動日時 </summary>
        public string CreationDate { get; set; }

        /// <summary> CPU使用率 </summary>
        public uint CPUUtilization { get; set; }

        /// <summary> 特権モードのCPU時間（100ns単位） </summary>
        public ulong PercentPrivilegedTime { get; set; }

        /// <summary> ユーザーモードのCPU時間（100ns単位） </summary>
        public ulong PercentUserTime { get; set; }

        /// <summary> 取得時のタイムスタンプ（100ns単位） </summary>
        public ulong Timestamp_Sys100NS { get; set; }
    }
}
