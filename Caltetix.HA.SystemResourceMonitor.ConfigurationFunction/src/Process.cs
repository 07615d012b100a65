/*
 * Wraps one process entry. The constructor reads identity, command line, path, creation date, and
 * handle, thread and memory figures from a dictionary keyed by the property names, and stamps the
 * entry with the caller's collect time. Those values stay fixed after construction.
 */
using System.Collections.Generic;

namespace Caltetix.HA.SystemResourceMonitor.ConfigurationFunction
{
    /// <summary>
    /// プロセス情報クラスです。(Win32_Process)
    /// </summary>
    public class Process : SRMTableBase
    {
        /// <summary> プロセスID </summary>
        public uint ProcessId { get; private set; }

        /// <summary> プロセス名 </summary>
        public string Name { get; private set; }

        /// <summary> 名前（短縮表記） </summary>
        public string Caption { get; private set; }

        /// <summary> コマンドライン </summary>
        public string CommandLine { get; private set; }

        /// <summary> 実行ファイルのパス </summary>
        public string ExecutablePath { get; private set; }

        /// <summary> プロセス起動日時（CIM日時文字列 yyyyMMddHHmmss.ffffff+zzz） </summary>
        public string CreationDate { get; private set; }

        /// <summary> ハンドル数 </summary>
        public uint HandleCount { get; private set; }

        /// <summary> スレッド数 </summary>
        public uint ThreadCount { get; private set; }

        /// <summary> 仮想メモリサイズ(byte) </summary>
        public ulong VirtualSize { get; private set; }

        /// <summary>コンストラクタ</summary>
        /// <param name="obj">値オブジェクト</param>
        /// <param name="collectTime">取得日時</param>
        public Process(Dictionary<string, string> obj, string collectTime)
        {
            // Only the read-only properties are set here; ProcessArgument, ProcessFullName,
            // CPUUtilization and SameNameProcCount keep their defaults (null or 0) until something
            // assigns them.
            CollectTime = collectTime;
            ProcessId = Common.GetValueToUInt32(obj, "ProcessId");
            Name = Common.GetValueToString(obj, "Name");
            Caption = Common.GetValueToString(obj, "Caption");
            CommandLine = Common.GetValueToString(obj, "CommandLine");
            ExecutablePath = Common.GetValueToString(obj, "ExecutablePath");
            // CreationDate stays as raw text, so comparisons against it are exact string matches,
            // and a date in a different format would not be equal.
            CreationDate = Common.GetValueToString(obj, "CreationDate");
            HandleCount = Common.GetValueToUInt32(obj, "HandleCount");
            ThreadCount = Common.GetValueToUInt32(obj, "ThreadCount");
            VirtualSize = Common.GetValueToUInt64(obj, "VirtualSize");
        }

        /// <summary>プロセス起動時の引数</summary>
        public string ProcessArgument { get; set; }

        /// <summary>プロセスフルパス</summary>
        public string ProcessFullName { get; set; }

        /// <summary>CPU使用率</summary>
        public uint CPUUtilization { get; set; }

        /// <summary>同一プロセスの起動数</summary>
        public uint SameNameProcCount { get; set; }
    }
}
