using System;

namespace Caltetix.HA.SystemResourceMonitor.CommonFunction
{
    /// <summary>
    /// Process情報解析結果をあらわすクラスです
    /// </summary>
    public class AnalyzeResult : IComparable<AnalyzeResult>
    {
        /// <summary>
        /// プロセスID
        /// </summary>
        public uint ProcessId { get; private set; }
        /// <summary>
        /// プロセス名
        /// </summary>
        public string ProcessName { get; private set; }
        /// <summary>
        /// プロセス作成日時
        /// </summary>
        public string CreationDate { get; private set; }
        /// <summary>
        /// カレントリソース名
        /// </summary>
        public string ResourceName { get; private set; }


        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="pid">プロセスID</param>
        /// <param name="pname">プロセス名</param>
        /// <param name="cdate">プロセス作成日時</param>
        /// <param name="resourceName">カレントリソース名</param>
        public AnalyzeResult(uint pid, string pname, string cdate,string resourceName)
        {
            // Values are stored as given, with no null or format check on the name, the creation
            // date string or the resource name.
            ProcessId = pid;
            ProcessName = pname;
            CreationDate = cdate;
            ResourceName = resourceName;
        }

        /// <summary>
        /// 比較を行います
        /// </summary>
        /// <param name="analyzeResult">比較対象</param>
        public int CompareTo(AnalyzeResult analyzeResult)
        {
            //等しい
            if (ProcessId == analyzeResult.ProcessId)
            {
                // Only ProcessId takes part in ordering. Two results with the same id compare
                // equal even if name, date or resource differ. A null argument throws
                // NullReferenceException.
                return 0;
            }
            //小さい
            if (ProcessId < analyzeResult.ProcessId)
            {
                return -1;
            }
            //大きい
            if (ProcessId > analyzeResult.ProcessId)
            {
                return 1;
            }
            // This line is never reached, because the three comparisons above cover every pair of
            // uint values.
            return 0;
        }
    }
}
