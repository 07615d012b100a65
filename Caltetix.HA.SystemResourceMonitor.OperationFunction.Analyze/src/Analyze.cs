/*
 * Checks collected system and process samples against thresholds from configuration, writes the
 * outcome to an XML report, and reports detections by throwing AnalyseException. Worker drives one
 * run: it reads the common settings, then for each configured analysis entry loads that entry's
 * thresholds into shared fields and checks the samples of the matching type. Each check updates a
 * counter, a maximum and an error flag on a stored record and saves it at once, so counts carry
 * from one run to the next. At the start of each entry, the previous run's error flags move to
 * OldErrorFlag and are cleared, which lets ErrorTime keep the time an error was first found while
 * it persists over runs. After the report is written, stored process records with no match in the
 * last collected process list are deleted, and only then is any result raised; drive records
 * follow the same flag and count pattern for fragmentation.
 */
using System;
using System.Collections.Generic;
using Caltetix.HA.MidBase.Core;
using Caltetix.HA.MidBase.Provider;
using Caltetix.HA.MidBase.Util;
using Caltetix.HA.SystemResourceMonitor.CommonFunction;
using Caltetix.HA.SystemResourceMonitor.MonitorFunction;
using Caltetix.HA.SystemResourceMonitor.ConfigurationFileFunction;
using Caltetix.HA.SystemResourceMonitor.ConfigurationFunction;
using Dao = Caltetix.HA.SystemResourceMonitor.ConfigurationFunction.Dao;
using System.IO;
using System.Windows.Forms;

namespace Caltetix.HA.SystemResourceMonitor.OperationFunction
{
    /// <summary>
    /// リソース使用量分析クラス
    /// </summary>
    public class Analyze : OperationBase, IAnalyze
    {
        #region 変数
        // システムプロセス情報テーブル操作オブジェクト
        private Dao.AnalyzeProcessInfo daoAnalyzeProcessInfo;
        // プロセス情報、物理ディスク情報を完了した時点のリスト
        private List<ITable> lastProcessList;

        //出力ファイルパス
        private string outputPath;
        // 分析結果出力ファイル名
        private string analyzeOutputFile = "hasrm_analyze_list.xml";
        // 分析XMLのバージョン
        private string analyzeXMLVersion = "1";

        // 以下configから取得した値
        // メモリ使用量チェックを行うかどうか
        private string sgMemoryLeakCheck;
        // 連続してメモリリークを検出すると判定する回数
        private uint sgMemoryLeakCheckCount;
        // メモリリーク検出割合
        private uint sgMemoryLeakCheckRate;
        /// <summary>
        /// Switch for the handle-count check, read by CheckFileLeak; only the exact text DISABLE
        /// turns it off.
        /// </summary>
        private string sgFileLeakCheck;
        /// <summary>
        /// Number of new handle-count highs a process must reach before it is flagged; zero skips
        /// the check.
        /// </summary>
        private uint sgFileLeakCheckCount;

        // 分析結果
        private Dictionary<uint, AnalyzeResult> analyzeResultDict;
        
        // 無視プロセスリスト
        private List<string> ignoreList;

        // 以下configから取得した値
        // CPU使用率チェックを行うかどうか
        private string sgCpuLoadCheck;
        // 連続してCPU高負荷を検出すると判定する回数
        private uint sgCpuLoadCheckCount;
        // CPU使用率が正常範囲内か判定するCPU使用率
        private uint sgCpuLoadCheckRate;
        /// <summary>
        /// Switch for the thread-count check, with the same DISABLE rule as the other switches.
        /// </summary>
        private string sgThreadLeakCheck;
        /// <summary>
        /// Number of new thread-count highs needed before a process is flagged; zero skips the
        /// check.
        /// </summary>
        private uint sgThreadLeakCheckCount;
        /// <summary>
        /// One switch for all three system checks (CPU, memory, swap); the exact text DISABLE turns
        /// all of them off.
        /// </summary>
        private string sgSystemLimitCheck;
        // システムCPU使用率監視閾値
        private uint sgSysCpuCheckRate;
        // システムメモリ使用率監視閾値
        private uint sgSysMemoryCheckRate;
        // システムスワップ使用率監視閾値
        private uint sgSysSwapCheckRate;
        // CPU使用率しきい値オーバー持続時間
        private uint sgSysCpuCheckTime;
        // メモリ使用率しきい値オーバー持続時間
        private uint sgSysMemoryCheckTime;
        // スワップ使用率しきい値オーバー持続時間
        private uint sgSysSwapCheckTime;

        // 各アナリシスフラグ
        private bool analyzeSystemResult;
        // システムリソース
        private Dao.AnalyzeSystemInfo daoAnalyzeSystemInfo;
        // MonitorInterval
        private uint sgMonitorInterval;
        // ローカル変数
        private uint sysCpuCheckCount;
        /// <summary>
        /// Samples in a row at or over the memory rate needed to flag system memory, derived in
        /// AnalyzeSystemInit from the duration and MONITOR_INTERVAL.
        /// </summary>
        private uint sysMemoryCheckCount;
        /// <summary>
        /// Samples in a row at or over the swap rate needed to flag system swap, derived the same
        /// way as the memory count.
        /// </summary>
        private uint sysSwapCheckCount;
        // 情報取得時ローカル変数
        private string HostName;
        /// <summary>
        /// Written to the report header next to HostName; both are read once per run in
        /// AnalyzeInit.
        /// </summary>
        private string OsName;
        // Collect情報一時リスト
        private List<CollectInfo> collectList;
        /// <summary>
        /// Switch for the same-name process count check, read from PROC_COUNT_LIMITED_CHECK.
        /// </summary>
        private string sgSameNameProcCheck;
        /// <summary>
        /// Same-name process count at or above which a process is flagged; zero skips the check.
        /// </summary>
        private uint sgSameNameProcCheckCount;
        #endregion
        #region ディスク
        // クラスAnalyzeDiskResult
        private List<AnalyzeDiskResult> analyzeDiskResultList;
        // ディスク情報、一時リスト
        private List<ITable> lastDiskList;
        // ディスクアナリシス情報テーブル操作オブジェクト
        private Dao.AnalyzeDiskInfo daoAnalyzeDiskInfo;
        // ディスク断片化分析を行うかどうか
        private string sgDiskFragmentCheck;
        // 連続してディスク断片化を検出すると判定する回数
        private uint sgDiskFragmentCheckCount;
        // 物理ディスク断片割合が正常範囲内か判定するディスクの断片化率
        private uint sgDiskFragmentCheckRate;
        // ディスク断片化分析を行うドライブレターリスト
        private List<string> sgDiskFragmentCheckList;

        /// <summary>
        /// プロセス名
        /// </summary>
        private string sgProcessName;
        #endregion

        /// <summary>
        /// コンストラクター
        /// </summary>
        /// <param name="collectList">収集情報</param>
        public Analyze(List<CollectInfo> collectList)
        {
            // Only the reference is kept; the samples are read from this list when Worker runs,
            // not at construction.
            this.collectList = collectList;
        }

        #region public method
        /// <summary>
        /// worker
        /// </summary>
        protected override void Worker()
        {
            // One run: common settings first, because AnalyzeSystemInit divides by the
            // MONITOR_INTERVAL they load; then the per-entry checks; then report output, cleanup
            // of gone processes, and finally the exception that carries any detections.
            LogUtilCLP.Trace(Resource.AnalyzeStart);

            // Reset per run; it becomes true only when a system check sets an error flag during
            // this run.
            analyzeSystemResult = false;
            AnalyzeInit();

            // Fresh per run. If no psrw entry is analyzed, lastProcessList stays empty and
            // AnalyzePost finds no live match for any stored process record, so it deletes every
            // one.
            lastProcessList = new List<ITable>();
            lastDiskList = new List<ITable>();
            // New Dao objects each run, but the records they read still hold counters and flags
            // from earlier runs, which every check depends on.
            daoAnalyzeSystemInfo = new Dao.AnalyzeSystemInfo();
            daoAnalyzeProcessInfo = new Dao.AnalyzeProcessInfo();
            // Keyed by process ID; filled by AddLeakProcess and pruned by AnalyzePost before
            // Worker raises it.
            analyzeResultDict = new Dictionary<uint, AnalyzeResult>();

            // Entries are handled in configuration order, and each branch loads its settings right
            // before its check, so a check uses the thresholds of its own entry. Entries of any
            // other resource type are skipped.
            foreach (HaSrmAnalyze haAnalyze in ConfigurationFile.HaSrmAnalyzeConfigList)
            {
                // system
                if (haAnalyze.GetResourceType() == "sraw")
                {
                    AnalyzeSystemInit(haAnalyze);
                    CheckSystemResource(haAnalyze);
                }
                // process
                else if (haAnalyze.GetResourceType() == "psrw")
                {
                    AnalyzeProcessInit(haAnalyze);
                    CheckProcessResource(haAnalyze);
                }
            }

            // Assigned here so the Count test and the exception below have a list to read.
            analyzeDiskResultList = new List<AnalyzeDiskResult>();

            try
            {
                // Each report write has its own try, so a failure is only logged: a failed monitor
                // list does not stop the analysis report, and neither failure stops AnalyzePost or
                // the final exception.
                SRMMonitor.OutputXml(outputPath);
              
            }
            catch (Exception e)
            {
                LogUtilCLP.Trace(string.Format(Resource.FailedXMLOutput, "hasrm_monitor_list.xml", e.Message), e);
            }

            try
            {
                OutputAnalyzeResult();
            }
            catch (Exception e)
            {
                LogUtilCLP.Trace(string.Format(Resource.FailedXMLOutput, analyzeOutputFile, e.Message), e);
            }
            // Runs after the report is written, so the report still lists processes that are
            // deleted here; it also removes their entries from analyzeResultDict before the result
            // is raised.
            AnalyzePost();
            LogUtilCLP.Trace(Resource.AnalyzeEnd);
            // Detections leave Worker as an AnalyseException rather than a return value; a run
            // with no flagged process, no system error and no disk result ends normally.
            if (analyzeResultDict.Count > 0 || analyzeSystemResult || analyzeDiskResultList.Count > 0)
                throw new AnalyseException(analyzeResultDict, analyzeSystemResult, analyzeDiskResultList, new List<AnalyzeDiskResult>());
        }

        
        #endregion

        #region private method

        /// <summary>
        /// 分析前初期化
        /// </summary>
        private void AnalyzeInit()
        {
            #region 共通設定
            // The path is kept even if the directory does not exist; OutputAnalyzeResult checks it
            // and falls back to the data folder under the install path.
            outputPath = ConfigurationFile.HaSrmConfig.GetValue("OUTPUT_DATA_FILE_PATH");
            LogUtilCLP.Trace(string.Format(Resource.DisplaySgParam, "OUTPUT_DATA_FILE_PATH", outputPath));
            // uint.Parse throws on empty, non-numeric or negative text; this call is outside the
            // try blocks in Worker, so such a value ends the run before any analysis.
            sgMonitorInterval = uint.Parse(ConfigurationFile.HaSrmConfig.GetValue("MONITOR_INTERVAL"));
            LogUtilCLP.Trace(string.Format(Resource.DisplaySgParam, "MONITOR_INTERVAL", sgMonitorInterval));
            #endregion
            // 情報取得時ローカル変数初期化
            // HostName
            HostName = Common.GetHostName();
            // OsName
            OsName = Common.GetOsName();
        }

        /// <summary>
        /// システム分析前初期化
        /// </summary>
        private void AnalyzeSystemInit(HaSrmAnalyze haSrmAnalyze)
        {
            #region システムリソース設定
            // Read from the SYSTEM_LIMIT section of this entry. A rate or time of zero later turns
            // off that one check, while DISABLE in SYSTEM_LIMIT_CHECK turns off all three.
            sgSystemLimitCheck = haSrmAnalyze.GetValue("SYSTEM_LIMIT").GetValue("SYSTEM_LIMIT_CHECK");
            sgSysCpuCheckRate = uint.Parse(haSrmAnalyze.GetValue("SYSTEM_LIMIT").GetValue("SYS_CPU_CHECK_RATE"));
            sgSysCpuCheckTime = uint.Parse(haSrmAnalyze.GetValue("SYSTEM_LIMIT").GetValue("SYS_CPU_CHECK_TIME"));
            sgSysMemoryCheckRate = uint.Parse(haSrmAnalyze.GetValue("SYSTEM_LIMIT").GetValue("SYS_MEMORY_CHECK_RATE"));
            sgSysMemoryCheckTime = uint.Parse(haSrmAnalyze.GetValue("SYSTEM_LIMIT").GetValue("SYS_MEMORY_CHECK_TIME"));
            sgSysSwapCheckRate = uint.Parse(haSrmAnalyze.GetValue("SYSTEM_LIMIT").GetValue("SYS_SWAP_CHECK_RATE"));
            sgSysSwapCheckTime = uint.Parse(haSrmAnalyze.GetValue("SYSTEM_LIMIT").GetValue("SYS_SWAP_CHECK_TIME"));

            LogUtilCLP.Trace(string.Format(Resource.DisplaySgParam, "SYSTEM_LIMIT_CHECK", sgSystemLimitCheck));
            LogUtilCLP.Trace(string.Format(Resource.DisplaySgParam, "SYS_CPU_CHECK_RATE", sgSysCpuCheckRate));
            LogUtilCLP.Trace(string.Format(Resource.DisplaySgParam, "SYS_CPU_CHECK_TIME", sgSysCpuCheckTime));
            LogUtilCLP.Trace(string.Format(Resource.DisplaySgParam, "SYS_MEMORY_CHECK_RATE", sgSysMemoryCheckRate));
            LogUtilCLP.Trace(string.Format(Resource.DisplaySgParam, "SYS_MEMORY_CHECK_TIME", sgSysMemoryCheckTime));
            LogUtilCLP.Trace(string.Format(Resource.DisplaySgParam, "SYS_SWAP_CHECK_RATE", sgSysSwapCheckRate));
            LogUtilCLP.Trace(string.Format(Resource.DisplaySgParam, "SYS_SWAP_CHECK_TIME", sgSysSwapCheckTime));
            #endregion
            // ローカル変数初期化
            sysCpuCheckCount = (sgSysCpuCheckTime / sgMonitorInterval) + 1;
            // Like the CPU count on the line above, each count is the duration divided by
            // MONITOR_INTERVAL, truncated, plus one: a time of 60 with an interval of 10 gives 7,
            // and a time of 25 gives 3. An interval of 0 throws DivideByZeroException here.
            sysMemoryCheckCount = (sgSysMemoryCheckTime / sgMonitorInterval) + 1;
            sysSwapCheckCount = (sgSysSwapCheckTime / sgMonitorInterval) + 1;

            // ローカル変数表示
            LogUtilCLP.Trace(string.Format(Resource.DisplaySgParam, "sysCpuCheckCount(local)", sysCpuCheckCount));
            LogUtilCLP.Trace(string.Format(Resource.DisplaySgParam, "sysMemoryCheckCount(local)", sysMemoryCheckCount));
            LogUtilCLP.Trace(string.Format(Resource.DisplaySgParam, "sysSwapCheckCount(local)", sysSwapCheckCount));
            #region ディスク
            // ディスク情報取得時ローカル変数初期化
            sgDiskFragmentCheck = null;
            // Disk settings are reset with each system entry; a null sgDiskFragmentCheck makes
            // CheckDiskFragment return before any rate test.
            sgDiskFragmentCheckCount = 0;
            sgDiskFragmentCheckRate = 0;
            sgDiskFragmentCheckList = new List<string>();
            #endregion
        }

        /// <summary>
        /// プロセス分析前初期化
        /// </summary>
        private void AnalyzeProcessInit(HaSrmAnalyze haSrmAnalyze)
        {
            #region プロセスリソース設定
            // Settings come from per-entry sections. Each *_CHECK switch is compared with DISABLE
            // by its check, and a count of zero (or, for memory and CPU, a rate of zero) also
            // skips that check.
            sgMemoryLeakCheck = haSrmAnalyze.GetValue("MEMORY_LEAK").GetValue("MEMORY_LEAK_CHECK");
            sgMemoryLeakCheckCount = uint.Parse(haSrmAnalyze.GetValue("MEMORY_LEAK").GetValue("MEMORY_LEAK_CHECK_COUNT"));
            // Percent growth over the first size: 20 means the highest size must reach 1.2 times
            // InitSize.
            sgMemoryLeakCheckRate = uint.Parse(haSrmAnalyze.GetValue("MEMORY_LEAK").GetValue("MEMORY_LEAK_CHECK_RATE"));

            LogUtilCLP.Trace(string.Format(Resource.DisplaySgParam, "MEMORY_LEAK_CHECK", sgMemoryLeakCheck));
            LogUtilCLP.Trace(string.Format(Resource.DisplaySgParam, "MEMORY_LEAK_CHECK_COUNT", sgMemoryLeakCheckCount));
            LogUtilCLP.Trace(string.Format(Resource.DisplaySgParam, "MEMORY_LEAK_CHECK_RATE", sgMemoryLeakCheckRate));

            sgCpuLoadCheck = haSrmAnalyze.GetValue("CPU_LOAD").GetValue("CPU_LOAD_CHECK");
            sgCpuLoadCheckCount = uint.Parse(haSrmAnalyze.GetValue("CPU_LOAD").GetValue("CPU_LOAD_CHECK_COUNT"));
            // CPU percent at or above which a sample counts; CPU_LOAD_CHECK_COUNT such samples in
            // a row flag the process.
            sgCpuLoadCheckRate = uint.Parse(haSrmAnalyze.GetValue("CPU_LOAD").GetValue("CPU_LOAD_CHECK_RATE"));

            LogUtilCLP.Trace(string.Format(Resource.DisplaySgParam, "CPU_LOAD_CHECK", sgCpuLoadCheck));
            LogUtilCLP.Trace(string.Format(Resource.DisplaySgParam, "CPU_LOAD_CHECK_COUNT", sgCpuLoadCheckCount));
            LogUtilCLP.Trace(string.Format(Resource.DisplaySgParam, "CPU_LOAD_CHECK_RATE", sgCpuLoadCheckRate));

            sgFileLeakCheck = haSrmAnalyze.GetValue("FILE_LEAK").GetValue("FILE_LEAK_CHECK");
            sgFileLeakCheckCount = uint.Parse(haSrmAnalyze.GetValue("FILE_LEAK").GetValue("FILE_LEAK_CHECK_COUNT"));

            LogUtilCLP.Trace(string.Format(Resource.DisplaySgParam, "FILE_LEAK_CHECK", sgFileLeakCheck));
            LogUtilCLP.Trace(string.Format(Resource.DisplaySgParam, "FILE_LEAK_CHECK_COUNT", sgFileLeakCheckCount));

            sgThreadLeakCheck = haSrmAnalyze.GetValue("THREAD_LEAK").GetValue("THREAD_LEAK_CHECK");
            sgThreadLeakCheckCount = uint.Parse(haSrmAnalyze.GetValue("THREAD_LEAK").GetValue("THREAD_LEAK_CHECK_COUNT"));

            LogUtilCLP.Trace(string.Format(Resource.DisplaySgParam, "THREAD_LEAK_CHECK", sgThreadLeakCheck));
            LogUtilCLP.Trace(string.Format(Resource.DisplaySgParam, "THREAD_LEAK_CHECK_COUNT", sgThreadLeakCheckCount));

            sgSameNameProcCheck = haSrmAnalyze.GetValue("PROC_COUNT_LIMITED").GetValue("PROC_COUNT_LIMITED_CHECK");
            // A limit on the current same-name count in one sample, not a number of samples.
            sgSameNameProcCheckCount = uint.Parse(haSrmAnalyze.GetValue("PROC_COUNT_LIMITED").GetValue("PROC_COUNT_LIMITED_NUM"));

            LogUtilCLP.Trace(string.Format(Resource.DisplaySgParam, "PROC_COUNT_LIMITED_CHECK", sgSameNameProcCheck));
            LogUtilCLP.Trace(string.Format(Resource.DisplaySgParam, "PROC_COUNT_LIMITED_NUM", sgSameNameProcCheckCount));
            #endregion
        }

        /// <summary>
        /// システムリソース監視状態チェック
        /// </summary>
        /// <param name="haSrmAnalyze">HaSrmAnalyze</param>
        private void CheckSystemResource(HaSrmAnalyze haSrmAnalyze)
        {
            string resourceName = haSrmAnalyze.GetResourceName();
            LogUtilCLP.Trace("CheckSystemResource " + resourceName + " " + Resource.MethodStart);
            // One record per system resource name. When none exists a new one is created and
            // saved, and the flag shift below applies only to a record from an earlier run.
            AnalyzeSystemInfo analyzeSystemInfo = daoAnalyzeSystemInfo.Read(resourceName);
            if (analyzeSystemInfo == null)
            {
                analyzeSystemInfo = new AnalyzeSystemInfo();
                analyzeSystemInfo.ResourceName = resourceName;
                daoAnalyzeSystemInfo.Create(analyzeSystemInfo);
            }
            else
            {
                // 直近回のフラグを更新
                analyzeSystemInfo.SystemCpuInfo.OldErrorFlag = analyzeSystemInfo.SystemCpuInfo.ErrorFlag;
                // Each flag's previous-run value moves to OldErrorFlag before it is cleared, so a
                // check can tell a new error from one that continues and keep the first ErrorTime.
                analyzeSystemInfo.SystemCpuInfo.ErrorFlag = false;
                analyzeSystemInfo.SystemMemoryInfo.OldErrorFlag = analyzeSystemInfo.SystemMemoryInfo.ErrorFlag;
                analyzeSystemInfo.SystemMemoryInfo.ErrorFlag = false;
                analyzeSystemInfo.SystemSwapInfo.OldErrorFlag = analyzeSystemInfo.SystemSwapInfo.ErrorFlag;
                analyzeSystemInfo.SystemSwapInfo.ErrorFlag = false;
                
                // Saved before sampling, so the shifted flags are stored even when no sample
                // follows.
                daoAnalyzeSystemInfo.Update(analyzeSystemInfo);
            }
            // システム情報取得
            // Samples are grouped per collection; each sample is checked in order and saved at
            // once, so counts carry across samples and runs.
            List<List<ITable>> tableList = CollectInfoList.GetCollectInfos(TableName.OSystem.ToString(), collectList);
            foreach (List<ITable> lastSystemList in tableList)
            {
                foreach (ITable table in lastSystemList)
                {
                    // Rows of the OSystem group are cast directly; a row of another type would
                    // throw InvalidCastException.
                    OSystem os = (OSystem)table;
                    // CPU利用率チェック
                    CheckSystemCpu(analyzeSystemInfo, os);
                    // メモリ利用率チェック
                    CheckSystemMemory(analyzeSystemInfo, os);
                    CheckSwapMemory(analyzeSystemInfo, os);
                    daoAnalyzeSystemInfo.Update(analyzeSystemInfo);
                } // end foreach (ITable table in lastSystemList)
            } // end foreach (List<ITable> lastSystemList in tableList)
            LogUtilCLP.Trace("CheckSystemResource " + resourceName + " " + Resource.MethodEnd);
        }

        /// <summary>
        /// CPU使用率チェック
        /// </summary>
        /// <param name="analyzeSystemInfo">analyzeSystemInfo</param>
        /// <param name="os">os</param>
        private void CheckSystemCpu(AnalyzeSystemInfo analyzeSystemInfo, OSystem os)
        {
            // The current value is stored before any early return, so the report shows it even
            // when the check is off.
            analyzeSystemInfo.SystemCpuInfo.CpuUtilization = os.CPUUtilization;

            if (sgSystemLimitCheck.Equals("DISABLE"))
            {
                return;
            }

            // A zero rate or zero duration turns off the CPU check alone.
            if (sgSysCpuCheckTime == 0 || sgSysCpuCheckRate == 0)
            {
                return;
            }
            // The maximum is tracked only while the check is active.
            if (analyzeSystemInfo.SystemCpuInfo.CpuUtilization > analyzeSystemInfo.SystemCpuInfo.CpuUtilizationMax)
            {
                analyzeSystemInfo.SystemCpuInfo.CpuUtilizationMax = analyzeSystemInfo.SystemCpuInfo.CpuUtilization;
            }
            // Samples at or over the rate count in a row and one sample below resets the count.
            // With a count of 3 and a rate of 80, samples 85, 90, 70 end at zero, while 85, 90, 95
            // set the flag on the third.
            if (analyzeSystemInfo.SystemCpuInfo.CpuUtilization >= sgSysCpuCheckRate)
            {
                analyzeSystemInfo.SystemCpuInfo.UpdateCount++;

                // Once flagged in this run, later samples still raise UpdateCount but nothing
                // else, so analyzeSystemResult and the log are touched once per run.
                if (analyzeSystemInfo.SystemCpuInfo.ErrorFlag)
                {
                    return;
                }
                if (analyzeSystemInfo.SystemCpuInfo.UpdateCount >= sysCpuCheckCount)
                {
                    analyzeSystemInfo.SystemCpuInfo.ErrorFlag = true;
                    // ErrorTime is set only when the previous run was clear, so an error that
                    // continues over runs keeps the collect time of its first detection.
                    if (!analyzeSystemInfo.SystemCpuInfo.OldErrorFlag)
                    {
                        analyzeSystemInfo.SystemCpuInfo.ErrorTime = os.CollectTime;
                    }
                    // Any system flag sets this run result, which Worker turns into the exception.
                    analyzeSystemResult = true;
                    LogUtilCLP.Trace(string.Format(Resource.FoundSystemLeak, "CPU"));
                }
            }
            else
            {
                analyzeSystemInfo.SystemCpuInfo.UpdateCount = 0;
            } // end if bigger than check rate
        }

        /// <summary>
        /// メモリ使用率チェック
        /// </summary>
        /// <param name="analyzeSystemInfo">analyzeSystemInfo</param>
        /// <param name="os">os</param>
        private void CheckSystemMemory(AnalyzeSystemInfo analyzeSystemInfo, OSystem os)
        {
            // Current and total come from the sample; the threshold below is a share of the total.
            analyzeSystemInfo.SystemMemoryInfo.CurrentSize = os.MemoryCurrentSize;
            analyzeSystemInfo.SystemMemoryInfo.TotalSize = os.TotalVisibleMemorySize;

            if (sgSystemLimitCheck.Equals("DISABLE"))
            {
                return;
            }

            if (sgSysMemoryCheckTime == 0 || sgSysMemoryCheckRate == 0)
            {
                return;
            }

            // InitSize and MaxSize are kept for the report only; the first nonzero size becomes
            // InitSize, and a zero reading leaves it for a later sample.
            if (analyzeSystemInfo.SystemMemoryInfo.InitSize == 0)
            {
                analyzeSystemInfo.SystemMemoryInfo.InitSize = os.MemoryCurrentSize;
            }

            if (analyzeSystemInfo.SystemMemoryInfo.MaxSize < os.MemoryCurrentSize)
            {
                analyzeSystemInfo.SystemMemoryInfo.MaxSize = os.MemoryCurrentSize;
            }

            // Dividing by 100.0 keeps the fraction: TotalSize 8,000,000 with a rate of 90 gives
            // 7,200,000, and a CurrentSize of that or more counts toward sysMemoryCheckCount.
            double memSize = analyzeSystemInfo.SystemMemoryInfo.TotalSize * (sgSysMemoryCheckRate / 100.0);
            
            // Same in-a-row counting as the CPU check: one sample under the threshold sets
            // UpdateCount back to zero.
            if (analyzeSystemInfo.SystemMemoryInfo.CurrentSize >= memSize)
            {
                analyzeSystemInfo.SystemMemoryInfo.UpdateCount++;

                if (analyzeSystemInfo.SystemMemoryInfo.ErrorFlag)
                {
                    return;
                }
                if (analyzeSystemInfo.SystemMemoryInfo.UpdateCount >= sysMemoryCheckCount)
                {
                    analyzeSystemInfo.SystemMemoryInfo.ErrorFlag = true;
                    // As for CPU, ErrorTime keeps the collect time of the first run in a row that
                    // found the error.
                    if (!analyzeSystemInfo.SystemMemoryInfo.OldErrorFlag)
                    {
                        analyzeSystemInfo.SystemMemoryInfo.ErrorTime = os.CollectTime;
                    }
                    analyzeSystemResult = true;
                    LogUtilCLP.Trace(string.Format(Resource.FoundSystemLeak, "Memory"));
                }
            }
            else
            {
                analyzeSystemInfo.SystemMemoryInfo.UpdateCount = 0;
            } // end if bigger than check rate
        }

        /// <summary>
        /// スワップ使用率チェック
        /// </summary>
        /// <param name="analyzeSystemInfo">analyzeSystemInfo</param>
        /// <param name="os">os</param>
        private void CheckSwapMemory(AnalyzeSystemInfo analyzeSystemInfo, OSystem os)
        {
            // Swap use and the paging file size come from the sample and are stored before the
            // switches.
            analyzeSystemInfo.SystemSwapInfo.CurrentSize = os.SwapCurrentSize;
            analyzeSystemInfo.SystemSwapInfo.TotalSize = os.SizeStoredInPagingFiles;

            if (sgSystemLimitCheck.Equals("DISABLE"))
            {
                return;
            }
            if (sgSysSwapCheckTime == 0 || sgSysSwapCheckRate == 0)
            {
                return;
            }
            // InitSize and MaxSize are report values only; the test below uses the current size.
            if (analyzeSystemInfo.SystemSwapInfo.InitSize == 0)
            {
                analyzeSystemInfo.SystemSwapInfo.InitSize = os.SwapCurrentSize;
            }
            if (analyzeSystemInfo.SystemSwapInfo.MaxSize < os.SwapCurrentSize)
            {
                analyzeSystemInfo.SystemSwapInfo.MaxSize = os.SwapCurrentSize;
            }
            // Same share rule as for memory, applied to the paging file size. With no paging file
            // (total zero) there is no swap to run short of, so no sample counts as over the rate.
            double swapSize = analyzeSystemInfo.SystemSwapInfo.TotalSize * (sgSysSwapCheckRate / 100.0);
            if (analyzeSystemInfo.SystemSwapInfo.TotalSize != 0 && analyzeSystemInfo.SystemSwapInfo.CurrentSize >= swapSize)
            {
                analyzeSystemInfo.SystemSwapInfo.UpdateCount++;

                // After the flag is set in this run, further samples only add to the count.
                if (analyzeSystemInfo.SystemSwapInfo.ErrorFlag)
                {
                    return;
                }
                if (analyzeSystemInfo.SystemSwapInfo.UpdateCount >= sysSwapCheckCount)
                {
                    analyzeSystemInfo.SystemSwapInfo.ErrorFlag = true;
                    if (!analyzeSystemInfo.SystemSwapInfo.OldErrorFlag)
                    {
                        analyzeSystemInfo.SystemSwapInfo.ErrorTime = os.CollectTime;
                    }
                    analyzeSystemResult = true;
                    LogUtilCLP.Trace(string.Format(Resource.FoundSystemLeak, "Swap"));
                }
            }
            else
            {
                // Also reached when the total is zero, so with no paging file the count is held at
                // zero.
                analyzeSystemInfo.SystemSwapInfo.UpdateCount = 0;
            } // end if bigger than check rate
        }

        /// <summary>
        /// プロセスリソース監視状態チェック
        /// </summary>
        /// <param name="haSrmAnalyze">haSrmAnalyze</param>
        private void CheckProcessResource(HaSrmAnalyze haSrmAnalyze)
        {
            #region config get
            string resourceName = haSrmAnalyze.GetResourceName();
            LogUtilCLP.Trace("CheckProcessResource " + resourceName + " " + Resource.MethodStart);
            // NAME is a match pattern (see IsTargetProcess) tested against each process command
            // line.
            sgProcessName = haSrmAnalyze.GetValue("PROCESS").GetValue("NAME");
            
            // The ignore list is reread for every process entry and kept in a field that the
            // filter below reads.
            ignoreList = ConfigurationFile.IgnoreProcessConfig.GetName();
            foreach (string ignoreName in ignoreList)
            {
                LogUtilCLP.Trace(string.Format(Resource.DisplaySgParam, "ignore Process", ignoreName));
            }
            #endregion
            #region 前回起動時のフラグをクリア
            // 前回起動時のフラグをクリア
            IEnumerable<AnalyzeProcessInfo> analyzeProcessInfos = daoAnalyzeProcessInfo.Enumerate();
            // All stored records are enumerated, but only this entry's ones get the flag shift;
            // records of other entries are left for their own pass.
            foreach (AnalyzeProcessInfo analyzeProcessInfo in analyzeProcessInfos)
            {
                if (analyzeProcessInfo.ResourceName == resourceName)
                {
                    // 直近回のフラグを更新
                    analyzeProcessInfo.MemoryLeak.OldErrorFlag = analyzeProcessInfo.MemoryLeak.ErrorFlag;
                    analyzeProcessInfo.MemoryLeak.ErrorFlag = false;
                    analyzeProcessInfo.FileLeak.OldErrorFlag = analyzeProcessInfo.FileLeak.ErrorFlag;
                    analyzeProcessInfo.FileLeak.ErrorFlag = false;
                    analyzeProcessInfo.CpuRate.OldErrorFlag = analyzeProcessInfo.CpuRate.ErrorFlag;
                    analyzeProcessInfo.CpuRate.ErrorFlag = false;
                    analyzeProcessInfo.ThreadLeak.OldErrorFlag = analyzeProcessInfo.ThreadLeak.ErrorFlag;
                    analyzeProcessInfo.ThreadLeak.ErrorFlag = false;
                    analyzeProcessInfo.SameNameProc.OldErrorFlag = analyzeProcessInfo.SameNameProc.ErrorFlag;
                    analyzeProcessInfo.SameNameProc.ErrorFlag = false;

                    daoAnalyzeProcessInfo.Update(analyzeProcessInfo);
                }
            } // end foreach (AnalyzeProcessInfo analyzeProcessInfo in analyzeProcessInfos)              
            #endregion
            // プロセス情報取得
            List<List<ITable>> tableList = CollectInfoList.GetCollectInfos(TableName.Process.ToString(), collectList);
            #region プロセス情報を取得した後の処理
            // AnalyzeProcessInfo登録／更新
            string configName = sgProcessName;
            // 自分のプロセス名を取得
            string name = Path.GetFileName(Application.ExecutablePath);
            // Groups are walked in order, so counters advance one collection at a time; after each
            // group lastProcessList is replaced, leaving the final group for AnalyzePost.
            foreach (List<ITable> processInfoList in tableList)
            {
                // Process
                foreach (ITable table in processInfoList)
                {
                    // PID, name and creation date together form a process identity, so a reused
                    // PID with a new creation date gets its own record.
                    Process process = (Process)table;
                    uint processId = process.ProcessId;
                    string processName = process.Name;
                    string creationDate = process.CreationDate;
                    // 自プロセス、PID 0、対象外、無視対象のプロセスは分析しない
                    if (!processName.Equals(name) && processId != 0 && IsTargetProcess(configName, process.CommandLine)
                        && !IsIgnoreProcess(ignoreList, process.ProcessFullName, process.Caption, process.ProcessArgument))
                    {
                        // Rows are skipped for this program itself (same file name as
                        // Application.ExecutablePath), PID 0, a command line not matching NAME, or
                        // an ignore list hit. The lookup key also holds the resource name, so one
                        // process checked by two entries has two records.
                        AnalyzeProcessInfo analyzeProcessInfo = daoAnalyzeProcessInfo.Read(processId, processName, creationDate, resourceName);
                        if (analyzeProcessInfo == null)
                        {
                            // A new record is created and saved before the checks run on it,
                            // starting its counts from this sample.
                            analyzeProcessInfo = new AnalyzeProcessInfo();
                            analyzeProcessInfo.Processid = processId;
                            analyzeProcessInfo.ProcessName = processName;
                            analyzeProcessInfo.ResourceName = resourceName;
                            analyzeProcessInfo.ProcessFullName = process.ProcessFullName;
                            analyzeProcessInfo.ProcessArgument = process.ProcessArgument;
                            analyzeProcessInfo.CreationDate = creationDate;
                            daoAnalyzeProcessInfo.Create(analyzeProcessInfo);
                        }
                        // CPU利用率チェック
                        CheckCpuRate(analyzeProcessInfo, process);
                        // メモリリークチェック
                        CheckMemoryLeak(analyzeProcessInfo, process);
                        // ファイルリークチェック
                        CheckFileLeak(analyzeProcessInfo, process);
                        // スレッドリークチェック
                        CheckThreadLeak(analyzeProcessInfo, process);
                        // プロセスの重複起動数をチェック
                        CheckSameNameProcessCount(analyzeProcessInfo, process);

                        // Saved once per sample, after all five checks have updated the record.
                        daoAnalyzeProcessInfo.Update(analyzeProcessInfo);
                    } // end if target process
                } // end foreach (ITable table in processInfoList)
                // This is the whole collected group, skipped rows included, which AnalyzePost
                // treats as the set of live processes.
                this.lastProcessList = processInfoList;
            } // end foreach (List<ITable> processInfoList in tableList)
            #endregion

            LogUtilCLP.Trace("CheckProcessResource " + resourceName + " " + Resource.MethodEnd);
        }

        /// <summary>
        /// CPU利用率チェック
        /// </summary>
        /// <param name="analyzeProcessInfo">プロセス解析情報テーブル</param>
        /// <param name="process">プロセス情報テーブル</param>
        private void CheckCpuRate(AnalyzeProcessInfo analyzeProcessInfo, Process process)
        {
            // The current value is stored before the switches so it is reported even when the
            // check is off.
            analyzeProcessInfo.CpuRate.CpuUtilization = process.CPUUtilization;

            if (sgCpuLoadCheck.Equals("DISABLE"))
            {
                return;
            }

            // A zero count or zero rate turns this check off.
            if (sgCpuLoadCheckCount == 0 || sgCpuLoadCheckRate == 0)
            {
                return;
            }

            if (analyzeProcessInfo.CpuRate.CpuUtilization > analyzeProcessInfo.CpuRate.CpuUtilizationMax)
            {
                analyzeProcessInfo.CpuRate.CpuUtilizationMax = analyzeProcessInfo.CpuRate.CpuUtilization;
            }

            // Same in-a-row rule as the system CPU check, but CPU_LOAD_CHECK_COUNT is used
            // directly as the number of samples: a count of 3 needs three samples in a row at or
            // over the rate, and one lower sample resets the count.
            if (analyzeProcessInfo.CpuRate.CpuUtilization >= sgCpuLoadCheckRate)
            {

                analyzeProcessInfo.CpuRate.UpdateCount++;
                if (analyzeProcessInfo.CpuRate.ErrorFlag)
                {
                    return;
                }
                if (analyzeProcessInfo.CpuRate.UpdateCount >= sgCpuLoadCheckCount)
                {
                    analyzeProcessInfo.CpuRate.ErrorFlag = true;
                    // ErrorTime keeps its first value while the error continues from the previous
                    // run.
                    if (!analyzeProcessInfo.CpuRate.OldErrorFlag)
                    {
                        analyzeProcessInfo.CpuRate.ErrorTime = process.CollectTime;
                    }
                    // AddLeakProcess keeps one result per process identity, so a process flagged
                    // by several checks is added once.
                    AddLeakProcess(analyzeProcessInfo);
                }
            }
            else
            {
                analyzeProcessInfo.CpuRate.UpdateCount = 0;
            } // end if bigger than check rate
        }

        /// <summary>
        /// メモリリークチェック
        /// </summary>
        /// <param name="analyzeProcessInfo">プロセス解析情報テーブル</param>
        /// <param name="process">プロセス情報テーブル</param>
        private void CheckMemoryLeak(AnalyzeProcessInfo analyzeProcessInfo, Process process)
        {
            // メモリ仮想サイズ
            analyzeProcessInfo.MemoryLeak.CurrentSize = process.VirtualSize;

            // Virtual size is stored before the switches so the report shows it either way.
            if (sgMemoryLeakCheck.Equals("DISABLE"))
            {
                return;
            }

            if (sgMemoryLeakCheckCount == 0 || sgMemoryLeakCheckRate == 0)
            {
                return;
            }

            // The first nonzero virtual size sets both InitSize and MaxSize, so that sample adds
            // no count.
            if (analyzeProcessInfo.MemoryLeak.InitSize == 0)
            {
                analyzeProcessInfo.MemoryLeak.InitSize = process.VirtualSize;
                analyzeProcessInfo.MemoryLeak.MaxSize = process.VirtualSize;
            }

            // UpdateCount counts new highs, not samples in a row, and is never reset; a size that
            // drops and climbs back counts again only when it passes the old maximum.
            if (analyzeProcessInfo.MemoryLeak.MaxSize < process.VirtualSize)
            {
                analyzeProcessInfo.MemoryLeak.MaxSize = process.VirtualSize;
                analyzeProcessInfo.MemoryLeak.UpdateCount++;
            }

            if (analyzeProcessInfo.MemoryLeak.ErrorFlag)
            {
                return;
            }
            // Growth is tested only after enough new highs. With a count of 3, a rate of 20 and an
            // InitSize of 100,000, the flag needs three new highs and a MaxSize of at least
            // 120,000; if MaxSize falls short, the test repeats on later samples.
            if (analyzeProcessInfo.MemoryLeak.UpdateCount >= sgMemoryLeakCheckCount)
            {
                double checkSize = analyzeProcessInfo.MemoryLeak.InitSize * (1 + sgMemoryLeakCheckRate / 100.0);
                if (analyzeProcessInfo.MemoryLeak.MaxSize >= checkSize)
                {
                    analyzeProcessInfo.MemoryLeak.ErrorFlag = true;
                    if (!analyzeProcessInfo.MemoryLeak.OldErrorFlag)
                    {
                        analyzeProcessInfo.MemoryLeak.ErrorTime = process.CollectTime;
                    }
                    AddLeakProcess(analyzeProcessInfo);
                }
            }
        }

        /// <summary>
        /// ファイルリークチェック
        /// </summary>
        /// <param name="analyzeProcessInfo">プロセス解析情報テーブル</param>
        /// <param name="process">プロセス情報テーブル</param>
        private void CheckFileLeak(AnalyzeProcessInfo analyzeProcessInfo, Process process)
        {
            // The file measure is the process handle count.
            analyzeProcessInfo.FileLeak.CurrentSize = process.HandleCount;

            if (sgFileLeakCheck.Equals("DISABLE"))
            {
                return;
            }

            if (sgFileLeakCheckCount == 0)
            {
                return;
            }

            // The first nonzero handle count sets both InitSize and MaxSize.
            if (analyzeProcessInfo.FileLeak.InitSize == 0)
            {
                analyzeProcessInfo.FileLeak.InitSize = process.HandleCount;
                analyzeProcessInfo.FileLeak.MaxSize = process.HandleCount;
            }

            // Each new high adds one to UpdateCount, which is never reset.
            if (analyzeProcessInfo.FileLeak.MaxSize < process.HandleCount)
            {
                analyzeProcessInfo.FileLeak.MaxSize = process.HandleCount;
                analyzeProcessInfo.FileLeak.UpdateCount++;
            }

            if (analyzeProcessInfo.FileLeak.ErrorFlag)
            {
                return;
            }
            // No growth rate here: FILE_LEAK_CHECK_COUNT new highs alone flag the process, so a
            // count of 5 flags it on the fifth new high after the first reading.
            if (analyzeProcessInfo.FileLeak.UpdateCount >= sgFileLeakCheckCount)
            {
                analyzeProcessInfo.FileLeak.ErrorFlag = true;
                if (!analyzeProcessInfo.FileLeak.OldErrorFlag)
                {
                    analyzeProcessInfo.FileLeak.ErrorTime = process.CollectTime;
                }
                AddLeakProcess(analyzeProcessInfo);
            }
        }

        /// <summary>
        /// スレッドリークチェック
        /// </summary>
        /// <param name="analyzeProcessInfo">プロセス解析情報テーブル</param>
        /// <param name="process">プロセス情報テーブル</param>
        private void CheckThreadLeak(AnalyzeProcessInfo analyzeProcessInfo, Process process)
        {
            // Same scheme as the handle check, applied to the thread count.
            analyzeProcessInfo.ThreadLeak.CurrentSize = process.ThreadCount;

            if (sgThreadLeakCheck.Equals("DISABLE"))
            {
                return;
            }

            if (sgThreadLeakCheckCount == 0)
            {
                return;
            }

            if (analyzeProcessInfo.ThreadLeak.InitSize == 0)
            {
                analyzeProcessInfo.ThreadLeak.InitSize = process.ThreadCount;
                analyzeProcessInfo.ThreadLeak.MaxSize = process.ThreadCount;
            }

            if (analyzeProcessInfo.ThreadLeak.MaxSize < process.ThreadCount)
            {
                analyzeProcessInfo.ThreadLeak.MaxSize = process.ThreadCount;
                analyzeProcessInfo.ThreadLeak.UpdateCount++;
            }

            if (analyzeProcessInfo.ThreadLeak.ErrorFlag)
            {
                return;
            }
            // THREAD_LEAK_CHECK_COUNT new highs flag the process, with no growth rate.
            if (analyzeProcessInfo.ThreadLeak.UpdateCount >= sgThreadLeakCheckCount)
            {
                analyzeProcessInfo.ThreadLeak.ErrorFlag = true;
                if (!analyzeProcessInfo.ThreadLeak.OldErrorFlag)
                {
                    analyzeProcessInfo.ThreadLeak.ErrorTime = process.CollectTime;
                }
                AddLeakProcess(analyzeProcessInfo);
            }
        }

        /// <summary>
        /// プロセスの重複起動数チェック
        /// </summary>
        /// <param name="analyzeProcessInfo">AnalyzeProcessInfo</param>
        /// <param name="process">Process</param>
        private void CheckSameNameProcessCount(AnalyzeProcessInfo analyzeProcessInfo, Process process)
        {
            // The count comes from the sample; this check keeps no history.
            analyzeProcessInfo.SameNameProc.CurrentSize = process.SameNameProcCount;

            if (sgSameNameProcCheck.Equals("DISABLE"))
            {
                return;
            }

            if (sgSameNameProcCheckCount == 0)
            {
                return;
            }

            if (analyzeProcessInfo.SameNameProc.ErrorFlag)
            {
                return;
            }

            // Compared with the limit on each sample: a limit of 3 flags a process when three or
            // more same-name processes are counted. No UpdateCount is used, so one such sample is
            // enough.
            if (analyzeProcessInfo.SameNameProc.CurrentSize >= sgSameNameProcCheckCount)
            {
                analyzeProcessInfo.SameNameProc.ErrorFlag = true;
                if (!analyzeProcessInfo.SameNameProc.OldErrorFlag)
                {
                    analyzeProcessInfo.SameNameProc.ErrorTime = process.CollectTime;
                }
                AddLeakProcess(analyzeProcessInfo);
            }
        }

        /// <summary>
        /// 分析リソースにリーク対象プロセスを登録
        /// </summary>
        /// <param name="analyzeProcessInfo">解析プロセス情報</param>
        private void AddLeakProcess(AnalyzeProcessInfo analyzeProcessInfo)
        {
            // Results are keyed by PID only; an existing entry is compared on name and creation
            // date to tell a repeat from a reused PID.
            if (analyzeResultDict.ContainsKey(analyzeProcessInfo.Processid))
            {
                AnalyzeResult ar = analyzeResultDict[analyzeProcessInfo.Processid];
                // Same process already recorded, so nothing is added.
                if (ar.ProcessId == analyzeProcessInfo.Processid
                    && ar.ProcessName.Equals(analyzeProcessInfo.ProcessName)
                    && ar.CreationDate.Equals(analyzeProcessInfo.CreationDate))
                {
                    LogUtilCLP.Trace("AddLeakProcess " + Resource.MethodEnd);
                    return;
                }
                else
                {
                    // Another process now holds the PID: the old entry is dropped, and its stored
                    // record, looked up with the new record's resource name, is logged if found.
                    if (analyzeResultDict.Remove(analyzeProcessInfo.Processid))
                    {
                        AnalyzeProcessInfo oldInfo = daoAnalyzeProcessInfo.Read(ar.ProcessId, ar.ProcessName, ar.CreationDate, analyzeProcessInfo.ResourceName);
                        if (oldInfo != null)
                        {
                            LogUtilCLP.Trace(string.Format(Resource.LeakProcessNotExist, oldInfo.Processid, oldInfo.ProcessName, oldInfo.CreationDate,
                                oldInfo.CpuRate.ErrorFlag.ToString(), oldInfo.MemoryLeak.ErrorFlag.ToString(),
                                oldInfo.FileLeak.ErrorFlag.ToString(), oldInfo.ThreadLeak.ErrorFlag.ToString()));
                        }
                    }
                }
            }
            
            // The result holds identity and resource name only; the detailed flags stay in the
            // stored record.
            AnalyzeResult newAr = new AnalyzeResult(analyzeProcessInfo.Processid, analyzeProcessInfo.ProcessName, analyzeProcessInfo.CreationDate, analyzeProcessInfo.ResourceName);
            LogUtilCLP.Trace(string.Format(Resource.AddedLeakProcess, analyzeProcessInfo.Processid, analyzeProcessInfo.ProcessName, analyzeProcessInfo.CreationDate));
            analyzeResultDict.Add(analyzeProcessInfo.Processid, newAr);
        }

        /// <summary>
        /// HA資源使用量分析情報ファイルを出力する
        /// </summary>
        private void OutputAnalyzeResult()
        {
            LogUtilCLP.Trace("OutputAnalyzeResult " + Resource.MethodStart);
            // Holds the reformatted creation date of each process written below.
            string creationDate;

            // タイムゾーン（例:+09:00）を取得
            DateTime now = DateTime.Now;      // ローカルの時刻 （時刻の表現にあるKind.Localになる）
            DateTime utcNow = DateTime.UtcNow;   // UTC の時刻    （時刻の表現にあるKind.Utcになる）
            DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0);          // エポック秒の元になる時刻
            // Subtraction works on ticks and ignores Kind, so ts is the UTC time since the epoch
            // above; TickTime below writes its whole seconds.
            TimeSpan ts = utcNow - epoch;          // UTCでのエポック秒
            // Offset for the current local time, so daylight saving is included when it applies.
            TimeSpan ot = System.TimeZoneInfo.Local.GetUtcOffset(now);   // ローカルのUTCに対するオフセット時間

            // Timezoneエレメントの設定値を作成
            string strTimezone = string.Empty;
            // The sign comes from the whole offset, and hours and minutes are written without it.
            if (ot >= TimeSpan.Zero)
            {
                strTimezone = "+";
            }
            else
            {
                strTimezone = "-";
            }
            // Example: an offset of 9 hours gives "+09:00", and -3.5 hours gives "-03:30".
            strTimezone += ot.ToString("hh\\:mm");

            // 出力先ファイルパスを決定
            string outputFilePath;
            // A missing output directory is not created; the report goes to the data folder under
            // the install path instead, which is created when needed.
            if (!Directory.Exists(outputPath))
            {
                // 出力先がなければインストールパス配下のdataディレクトリに出力
                string dataDirPath = Path.Combine(Common.GetInstallPath(), "data");

                if (!Directory.Exists(dataDirPath))
                {
                    Directory.CreateDirectory(dataDirPath);
                }
                outputFilePath = Path.Combine(dataDirPath, analyzeOutputFile);
            }
            else
            {
                outputFilePath = Path.Combine(outputPath, analyzeOutputFile);
            }
            // ANALYZE_FILE_SIZE and ANALYZE_FILE_NUM are parsed with int.Parse; bad values throw,
            // and Worker logs that as an output failure.
            XMLCommon xmlCommon = new XMLCommon(outputFilePath, XMLMode.Write, int.Parse(ConfigurationFile.HaSrmConfig.GetValue("ANALYZE_FILE_SIZE")), int.Parse(ConfigurationFile.HaSrmConfig.GetValue("ANALYZE_FILE_NUM")), true, false);
            // Elements nest by paired SetStartElement and SetEndElement calls; the indentation
            // mirrors that nesting, and each start needs its end.
            xmlCommon.SetStartElement("hasrm_analyze_list");
                xmlCommon.SetStartElement("Analyze");
                    xmlCommon.SetStartElement("Header");
                        xmlCommon.SetElementString("Version", analyzeXMLVersion);
                        xmlCommon.SetElementString("HostName", HostName);
                        xmlCommon.SetElementString("OsName", OsName);
                        xmlCommon.SetElementString("TickTime", ((ulong)ts.TotalSeconds).ToString());
                        // DateTime is local time with its offset in Timezone, while TickTime is
                        // UTC based.
                        xmlCommon.SetElementString("DateTime", now.ToString("yyyy/MM/dd HH:mm:ss"));
                        xmlCommon.SetElementString("Timezone", strTimezone);
                    xmlCommon.SetEndElement();

            #region システムリソース
                // システム情報
                AnalyzeSystemInfo systemInfo = null;
                // This first pass only finds out whether any system record exists; the variable
                // ends up holding the last one.
                foreach (AnalyzeSystemInfo analyzeSystemInfo in daoAnalyzeSystemInfo.Enumerate())
                {
                    systemInfo = analyzeSystemInfo;
                }
                if (systemInfo == null)
                {
                    // With no record, an empty System element is written in place of the
                    // per-resource blocks.
                    LogUtilCLP.Trace(Resource.AnalyzeSystemInfoIsNull);
                    xmlCommon.SetStartElement("System");
                    xmlCommon.SetEndElement();
                }
                else
                {
                    foreach (AnalyzeSystemInfo analyzeSystemInfo in daoAnalyzeSystemInfo.Enumerate())
                    {
                        systemInfo = analyzeSystemInfo;
                        // System
                        xmlCommon.SetStartElement(systemInfo.ResourceName);
                        xmlCommon.SetStartElement("System");
                        xmlCommon.SetStartElement("CPU");
                        xmlCommon.SetElementString("ErrorFlag", systemInfo.SystemCpuInfo.ErrorFlag.ToString());
                        xmlCommon.SetElementString("OldErrorFlag", systemInfo.SystemCpuInfo.OldErrorFlag.ToString());
                        xmlCommon.SetElementString("ErrorTime", systemInfo.SystemCpuInfo.ErrorTime);
                        xmlCommon.SetElementString("Utilization", systemInfo.SystemCpuInfo.CpuUtilization.ToString());
                        xmlCommon.SetElementString("MaxUtilization", systemInfo.SystemCpuInfo.CpuUtilizationMax.ToString());
                        xmlCommon.SetElementString("UpdateCount", systemInfo.SystemCpuInfo.UpdateCount.ToString());
                        xmlCommon.SetEndElement();
                        xmlCommon.SetStartElement("Memory");
                        xmlCommon.SetElementString("ErrorFlag", systemInfo.SystemMemoryInfo.ErrorFlag.ToString());
                        xmlCommon.SetElementString("OldErrorFlag", systemInfo.SystemMemoryInfo.OldErrorFlag.ToString());
                        xmlCommon.SetElementString("ErrorTime", systemInfo.SystemMemoryInfo.ErrorTime);
                        xmlCommon.SetElementString("CurrentSize", systemInfo.SystemMemoryInfo.CurrentSize.ToString());
                        xmlCommon.SetElementString("TotalSize", systemInfo.SystemMemoryInfo.TotalSize.ToString());
                        xmlCommon.SetElementString("InitSize", systemInfo.SystemMemoryInfo.InitSize.ToString());
                        xmlCommon.SetElementString("MaxSize", systemInfo.SystemMemoryInfo.MaxSize.ToString());
                        xmlCommon.SetElementString("UpdateCount", systemInfo.SystemMemoryInfo.UpdateCount.ToString());
                        xmlCommon.SetEndElement();
                        xmlCommon.SetStartElement("Swap");
                        xmlCommon.SetElementString("ErrorFlag", systemInfo.SystemSwapInfo.ErrorFlag.ToString());
                        xmlCommon.SetElementString("OldErrorFlag", systemInfo.SystemSwapInfo.OldErrorFlag.ToString());
                        xmlCommon.SetElementString("ErrorTime", systemInfo.SystemSwapInfo.ErrorTime);
                        xmlCommon.SetElementString("CurrentSize", systemInfo.SystemSwapInfo.CurrentSize.ToString());
                        xmlCommon.SetElementString("TotalSize", systemInfo.SystemSwapInfo.TotalSize.ToString());
                        xmlCommon.SetElementString("InitSize", systemInfo.SystemSwapInfo.InitSize.ToString());
                        xmlCommon.SetElementString("MaxSize", systemInfo.SystemSwapInfo.MaxSize.ToString());
                        xmlCommon.SetElementString("UpdateCount", systemInfo.SystemSwapInfo.UpdateCount.ToString());
                        xmlCommon.SetEndElement();
                        // Thread, File: 値なし
                        xmlCommon.SetStartElement("Thread");
                        xmlCommon.SetEndElement();
                        xmlCommon.SetStartElement("File");
                        xmlCommon.SetEndElement();
                        // These two ends close System and then the resource element.
                        xmlCommon.SetEndElement();
                        xmlCommon.SetEndElement();
                    } // end foreach (AnalyzeSystemInfo analyzeSystemInfo in daoAnalyzeSystemInfo.Enumerate())
                } // endif systemInfo == null
                // User：値なし
                xmlCommon.SetStartElement("User");
                xmlCommon.SetEndElement();
            #endregion
            #region プロセスリソース
                // プロセス情報
                List<string> resourceNameList = ConfigurationFile.GetResourceListByConfiguration("psrw");
                if (resourceNameList != null)
                {
                    foreach (string resourceName in resourceNameList)
                    {
                        xmlCommon.SetStartElement(resourceName);
                        xmlCommon.SetStartElement("ProcessList");
                        List<AnalyzeProcessInfo> analyzeProcessInfos = daoAnalyzeProcessInfo.ReadByResourceName(resourceName);
                        if (analyzeProcessInfos != null)
                        {
                            foreach (AnalyzeProcessInfo analyzeProcessInfo in analyzeProcessInfos)
                            {
                                // The first 14 characters are read as year (4), then month, day,
                                // hour, minute and second (2 each), and written as yyyy/MM/dd
                                // HH:mm:ss; shorter values give an empty CreationDate.
                                if (analyzeProcessInfo.CreationDate.Length >= 14)
                                {
                                    creationDate = analyzeProcessInfo.CreationDate.Substring(0, 4)
                                        + "/" + analyzeProcessInfo.CreationDate.Substring(4, 2)
                                        + "/" + analyzeProcessInfo.CreationDate.Substring(6, 2)
                                        + " " + analyzeProcessInfo.CreationDate.Substring(8, 2)
                                        + ":" + analyzeProcessInfo.CreationDate.Substring(10, 2)
                                        + ":" + analyzeProcessInfo.CreationDate.Substring(12, 2);
                                }
                                else
                                {
                                    creationDate = "";
                                }
                                xmlCommon.SetStartElement("Process");
                                xmlCommon.SetElementString("PID", analyzeProcessInfo.Processid.ToString());
                                xmlCommon.SetElementString("CreationDate", creationDate);
                                xmlCommon.SetStartElement("CPU");
                                xmlCommon.SetElementString("ErrorFlag", analyzeProcessInfo.CpuRate.ErrorFlag.ToString());
                                xmlCommon.SetElementString("OldErrorFlag", analyzeProcessInfo.CpuRate.OldErrorFlag.ToString());
                                xmlCommon.SetElementString("ErrorTime", analyzeProcessInfo.CpuRate.ErrorTime);
                                xmlCommon.SetElementString("Utilization", analyzeProcessInfo.CpuRate.CpuUtilization.ToString());
                                xmlCommon.SetElementString("MaxUtilization", analyzeProcessInfo.CpuRate.CpuUtilizationMax.ToString());
                                xmlCommon.SetElementString("UpdateCount", analyzeProcessInfo.CpuRate.UpdateCount.ToString());
                                xmlCommon.SetEndElement();
                                xmlCommon.SetStartElement("MemoryLeak");
                                xmlCommon.SetElementString("ErrorFlag", analyzeProcessInfo.MemoryLeak.ErrorFlag.ToString());
                                xmlCommon.SetElementString("OldErrorFlag", analyzeProcessInfo.MemoryLeak.OldErrorFlag.ToString());
                                xmlCommon.SetElementString("ErrorTime", analyzeProcessInfo.MemoryLeak.ErrorTime);
                                xmlCommon.SetElementString("CurrentSize", analyzeProcessInfo.MemoryLeak.CurrentSize.ToString());
                                xmlCommon.SetElementString("InitSize", analyzeProcessInfo.MemoryLeak.InitSize.ToString());
                                xmlCommon.SetElementString("MaxSize", analyzeProcessInfo.MemoryLeak.MaxSize.ToString());
                                xmlCommon.SetElementString("UpdateCount", analyzeProcessInfo.MemoryLeak.UpdateCount.ToString());
                                xmlCommon.SetEndElement();
                                xmlCommon.SetStartElement("ThreadLeak");
                                xmlCommon.SetElementString("ErrorFlag", analyzeProcessInfo.ThreadLeak.ErrorFlag.ToString());
                                xmlCommon.SetElementString("OldErrorFlag", analyzeProcessInfo.ThreadLeak.OldErrorFlag.ToString());
                                xmlCommon.SetElementString("ErrorTime", analyzeProcessInfo.ThreadLeak.ErrorTime);
                                xmlCommon.SetElementString("CurrentCount", analyzeProcessInfo.ThreadLeak.CurrentSize.ToString());
                                xmlCommon.SetElementString("InitCount", analyzeProcessInfo.ThreadLeak.InitSize.ToString());
                                xmlCommon.SetElementString("MaxCount", analyzeProcessInfo.ThreadLeak.MaxSize.ToString());
                                xmlCommon.SetElementString("UpdateCount", analyzeProcessInfo.ThreadLeak.UpdateCount.ToString());
                                xmlCommon.SetEndElement();
                                xmlCommon.SetStartElement("FileLeak");
                                xmlCommon.SetElementString("ErrorFlag", analyzeProcessInfo.FileLeak.ErrorFlag.ToString());
                                xmlCommon.SetElementString("OldErrorFlag", analyzeProcessInfo.FileLeak.OldErrorFlag.ToString());
                                xmlCommon.SetElementString("ErrorTime", analyzeProcessInfo.FileLeak.ErrorTime);
                                xmlCommon.SetElementString("CurrentCount", analyzeProcessInfo.FileLeak.CurrentSize.ToString());
                                xmlCommon.SetElementString("InitCount", analyzeProcessInfo.FileLeak.InitSize.ToString());
                                xmlCommon.SetElementString("MaxCount", analyzeProcessInfo.FileLeak.MaxSize.ToString());
                                xmlCommon.SetElementString("UpdateCount", analyzeProcessInfo.FileLeak.UpdateCount.ToString());
                                xmlCommon.SetEndElement();
                                xmlCommon.SetStartElement("FileLimit");
                                xmlCommon.SetEndElement();
                                xmlCommon.SetStartElement("Defunct");
                                xmlCommon.SetEndElement();
                                xmlCommon.SetStartElement("SameNameProc");
                                xmlCommon.SetElementString("ErrorFlag", analyzeProcessInfo.SameNameProc.ErrorFlag.ToString());
                                xmlCommon.SetElementString("OldErrorFlag", analyzeProcessInfo.SameNameProc.OldErrorFlag.ToString());
                                xmlCommon.SetElementString("ErrorTime", analyzeProcessInfo.SameNameProc.ErrorTime);
                                xmlCommon.SetElementString("CurrentCount", analyzeProcessInfo.SameNameProc.CurrentSize.ToString());
                                xmlCommon.SetEndElement();
                                // PNameはエンコードして出力する
                                if (analyzeProcessInfo.ProcessArgument.Length != 0)
                                {
                                    // The argument text is appended directly to the full name, the
                                    // same joining IsIgnoreProcess uses.
                                    xmlCommon.SetEncodedElementString("PName", analyzeProcessInfo.ProcessFullName + analyzeProcessInfo.ProcessArgument);
                                }
                                else
                                {
                                    xmlCommon.SetEncodedElementString("PName", analyzeProcessInfo.ProcessFullName);
                                }
                                xmlCommon.SetEndElement();
                            }
                            // Close ProcessList and then the resource element.
                            xmlCommon.SetEndElement();
                            xmlCommon.SetEndElement();
                        }
                    } // end foreach (string resourceName in resourceNameList)
                }
                else
                {
                    // A null resource list writes no process section and logs a warning; the rest
                    // of the report is still closed.
                    LogUtilCLP.Warn(string.Format(Resource.FunctionError, "GetResourceListByConfiguration"));
                } // end if (resourceNameList != null)
            #endregion
            // Close Analyze and then the root element before the writer is closed.
            xmlCommon.SetEndElement();
            xmlCommon.SetEndElement();
            xmlCommon.Close("hasrm_analyze_list");
            LogUtilCLP.Trace("OutputAnalyzeResult " + Resource.MethodEnd);
        }

        // 分析後後片付け
        private void AnalyzePost()
        {
            LogUtilCLP.Trace("AnalyzePost " + Resource.MethodStart);
            // The enumeration is copied into a list first because records are deleted inside the
            // loop.
            List<AnalyzeProcessInfo> localList = new List<AnalyzeProcessInfo>(daoAnalyzeProcessInfo.Enumerate());
            foreach (AnalyzeProcessInfo info in localList)
            {
                // A record with no row of the same PID, name and creation date in lastProcessList
                // counts as gone: it is deleted, and any result entry for its PID is removed.
                if (!IsSameProcessExist(info))
                {
                    daoAnalyzeProcessInfo.Delete(info);
                    // Remove returns true only when the PID had an entry, so only flagged
                    // processes are logged.
                    if (analyzeResultDict.Remove(info.Processid))
                    {
                        LogUtilCLP.Trace(string.Format(Resource.LeakProcessNotExist, info.Processid, info.ProcessName, info.CreationDate,
                            info.CpuRate.ErrorFlag.ToString(), info.MemoryLeak.ErrorFlag.ToString(),
                            info.FileLeak.ErrorFlag.ToString(), info.ThreadLeak.ErrorFlag.ToString()));
                    }
                }
            }
            LogUtilCLP.Trace("AnalyzePost " + Resource.MethodEnd);
        }

        /// <summary>
        /// 分析対象プロセスが存在するかどうか
        /// </summary>
        /// <param name="analyzeProcessInfo">AnalyzeProcessInfo</param>
        /// <returns>true:存在する false:存在しない</returns>
        private bool IsSameProcessExist(AnalyzeProcessInfo analyzeProcessInfo)
        {
            // Linear scan of the last collected group; a match needs all three identity fields.
            foreach (ITable table in this.lastProcessList)
            {
                Process process = (Process)table;
                if (analyzeProcessInfo.Processid == process.ProcessId
                    && analyzeProcessInfo.ProcessName.Equals(process.Name)
                    && analyzeProcessInfo.CreationDate.Equals(process.CreationDate))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 無視対象プロセスかどうか
        /// </summary>
        /// <param name="ignoreProcessList">無視対象プロセス名リスト</param>
        /// <param name="pName">プロセス名</param>
        /// <param name="commandName">コマンド名</param>
        /// <param name="pArg">引数</param>
        /// <returns>true:無視対象プロセス</returns>
        private bool IsIgnoreProcess(List<string> ignoreProcessList, string pName, string commandName, string pArg)
        {
            string nameWithArg = "";
            // The full name with the argument text appended, or the full name alone when there is
            // no argument.
            if (pArg.Length != 0)
            {
                nameWithArg = pName + pArg;
            }
            else
            {
                // 初期値に設定
                nameWithArg = pName;
            }
            // Each ignore entry is compared exactly and case-sensitively with three forms in turn:
            // name with argument, name, then caption. A process named p.exe with argument " -v" is
            // ignored by an entry "p.exe -v", by "p.exe", or by an entry equal to its caption.
            foreach (string ignoreProcess in ignoreProcessList)
            {
                if (ignoreProcess.Equals(nameWithArg))
                {
                    LogUtilCLP.Trace(string.Format(Resource.FoundIgnoreProcess_1, nameWithArg, ignoreProcess));
                    return true;
                }
                if (ignoreProcess.Equals(pName))
                {
                    LogUtilCLP.Trace(string.Format(Resource.FoundIgnoreProcess_2, pName, ignoreProcess));
                    return true;
                }
                if (ignoreProcess.Equals(commandName))
                {
                    LogUtilCLP.Trace(string.Format(Resource.FoundIgnoreProcess_3, commandName, ignoreProcess));
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// プロセス照合パターンとプロセス名の照合
        /// （*パターンに対応する）
        /// </summary>
        /// <param name="configName">プロセス照合パターン</param>
        /// <param name="processName">プロセス名</param>
        /// <returns>照合結果（true:パターンに合致、false:合致しない）</returns>
        private bool IsTargetProcess(string configName, string processName)
        {
            string checkWord = "";
            MatchingPattern mode = MatchingPattern.PERFECT_MATCH;
            bool ret = false;

            // 照合語の決定
            // configNameのプロセス名が*or**の場合
            if (configName == "*" || configName == "**")
            {
                // マッチング
                ret = true;
                // "*" and "**" accept every process with no further matching.
                return ret;
            }

            // プロセス照合パターンの解析（完全一致、前方一致、後方一致、中間一致）
            // *が先頭か最後にある場合処理名の*は削除する
            checkWord = configName;
            // A trailing star is removed and asks for a prefix match; a leading star, removed
            // next, asks for a suffix match; both together ask for a substring match. Only one
            // star at each end is removed.
            if (checkWord.EndsWith("*"))
            {
                mode |= (MatchingPattern.FORWARD_MATCH);
                checkWord = checkWord.Remove(checkWord.Length - 1, 1);
            }
            if (checkWord.StartsWith("*"))
            {
                mode |= (MatchingPattern.BACKWARD_MATCH);
                checkWord = checkWord.Remove(0, 1);
            }

            // プロセス名を照合
            switch (mode)
            {
                // processName receives the command line. With checkWord "app": a pattern of "app"
                // must equal it, "app*" must start with it, "*app" must end with it, and "*app*"
                // must contain it; all tests are case-sensitive.
                case MatchingPattern.PERFECT_MATCH:
                    if (processName == checkWord)
                    {
                        ret = true;
                    }
                    break;
                case MatchingPattern.FORWARD_MATCH:
                    if (processName.StartsWith(checkWord))
                    {
                        ret = true;
                    }
                    break;
                case MatchingPattern.BACKWARD_MATCH:
                    if (processName.EndsWith(checkWord))
                    {
                        ret = true;
                    }
                    break;
                case (MatchingPattern.FORWARD_MATCH | MatchingPattern.BACKWARD_MATCH):
                    if (processName.Contains(checkWord))
                    {
                        ret = true;
                    }
                    break;
            }
            return ret;
        }
        #endregion

        #region ディスク
        /// <summary>
        /// ディスクリソース監視状態チェック
        /// </summary>
        private void CheckDiskResource()
        {
            LogUtilCLP.Trace("CheckDiskResource " + Resource.MethodStart);
            bool osVersion = false;
            // The disk Dao and result list are recreated on each call, replacing earlier results.
            daoAnalyzeDiskInfo = new Dao.AnalyzeDiskInfo();
            analyzeDiskResultList = new List<AnalyzeDiskResult>();
            OperatingSystem os = Environment.OSVersion;
            // Only NT 5.2 and major version 6 or later are analyzed: 5.2 reads total fragmentation
            // and 6 or later file fragmentation (see CheckDiskFragment); any other version logs
            // and returns before touching stored records.
            if (os.Platform == PlatformID.Win32NT && os.Version.Major >= 5)
            {
                if (os.Version.Major == 5)
                {
                    // Windows 2003
                    if (os.Version.Minor == 2)
                    {
                        osVersion = false;
                    }
                    // otherwise
                    else
                    {
                        LogUtilCLP.Trace(Resource.NotSupportOS);
                        return;
                    }
                }
                // Windows 6 and over
                else
                {
                    osVersion = true;
                }
            }
            // otherwise
            else
            {
                LogUtilCLP.Trace(Resource.NotSupportOS);
                return;
            }

            // 前回起動時のフラグをクリア
            IEnumerable<AnalyzeDiskInfo> analyzeDiskInfos = daoAnalyzeDiskInfo.Enumerate();
            // Every stored disk record gets the previous-run flag shift, as system and process
            // records do.
            foreach (AnalyzeDiskInfo analyzeDiskInfo in analyzeDiskInfos)
            {
                // 直近回のフラグを更新
                analyzeDiskInfo.DiskFragment.OldErrorFlag = analyzeDiskInfo.DiskFragment.ErrorFlag;
                analyzeDiskInfo.DiskFragment.ErrorFlag = false;
                daoAnalyzeDiskInfo.Update(analyzeDiskInfo);
            }

            // ディスク情報取得
            List<List<ITable>> tableList = CollectInfoList.GetCollectInfos(TableName.Disk.ToString(), collectList);
            // ディスク情報を取得した後の処理
            // AnalyzeDiskInfo登録／更新
            foreach (List<ITable> diskInfoList in tableList)
            {
                // Disk
                foreach (ITable table in diskInfoList)
                {
                    Disk disk = (Disk)table;
                    // Rows without a drive letter are skipped, since records are keyed by drive
                    // letter.
                    if (!string.IsNullOrEmpty(disk.DriveLetter))
                    {
                        AnalyzeDiskInfo analyzeDiskInfo = daoAnalyzeDiskInfo.Read(disk.DriveLetter);
                        if (analyzeDiskInfo == null)
                        {
                            analyzeDiskInfo = new AnalyzeDiskInfo();
                            analyzeDiskInfo.DriveLetter = disk.DriveLetter;
                            daoAnalyzeDiskInfo.Create(analyzeDiskInfo);
                        }
                        // ディスク断片化チェック
                        CheckDiskFragment(analyzeDiskInfo, disk, osVersion);

                        daoAnalyzeDiskInfo.Update(analyzeDiskInfo);
                    } // end if DriveLetter is not empty
                } // end foreach (ITable table in diskInfoList)
                // The last group is kept, as lastProcessList is for processes.
                this.lastDiskList = diskInfoList;
            } // end foreach (List<ITable> diskInfoList in tableList)
            LogUtilCLP.Trace("CheckDiskResource " + Resource.MethodEnd);
        }

        /// <summary>
        /// ディスク断片化チェック
        /// </summary>
        /// <param name="analyzeDiskInfo">analyzeDiskInfo</param>
        /// <param name="disk">disk</param>
        /// <param name="osVersion">osVersion</param>
        private void CheckDiskFragment(AnalyzeDiskInfo analyzeDiskInfo, Disk disk, bool osVersion)
        {
            // The rate source depends on the OS branch chosen by the caller.
            if (osVersion == true)
            {
                analyzeDiskInfo.DiskFragment.CurrentRate = disk.FilePercentFragmentation;
            }
            else
            {
                analyzeDiskInfo.DiskFragment.CurrentRate = disk.TotalPercentFragmentation;
            }

            // A null setting counts as disabled.
            if (sgDiskFragmentCheck == null || sgDiskFragmentCheck.Equals("DISABLE"))
            {
                return;
            }

            if (sgDiskFragmentCheckCount == 0 || sgDiskFragmentCheckRate == 0)
            {
                return;
            }

            if (sgDiskFragmentCheckList.Count != 0)
            {
                // FRAGMENT_CHECK_LISTの設定値がドライブ名、設定ファイルの値とドライブ名を比較
                string configdrive;
                // The last character of the drive letter is dropped before the lookup, so "C:" is
                // looked up as "C"; an empty list checks every drive.
                configdrive = disk.DriveLetter.Substring(0, disk.DriveLetter.Length - 1);
                if (!sgDiskFragmentCheckList.Contains(configdrive))
                {
                    LogUtilCLP.Trace(string.Format(Resource.NotAnalyzeDisk, configdrive, "FRAGMENT_CHECK_LIST"));
                    return;
                }
            }

            // While a defrag runs, the flag keeps last run's value and the count is left as it is,
            // so an error neither starts nor clears during it.
            if (disk.DefragStatus == true)
            {
                analyzeDiskInfo.DiskFragment.ErrorFlag = analyzeDiskInfo.DiskFragment.OldErrorFlag;
                return;
            }

            if (analyzeDiskInfo.DiskFragment.CurrentRate > analyzeDiskInfo.DiskFragment.MaxRate)
            {
                analyzeDiskInfo.DiskFragment.MaxRate = analyzeDiskInfo.DiskFragment.CurrentRate;
            }

            // In-a-row counting: with a count of 3 and a rate of 10, three samples at or over 10
            // flag the drive, and one lower sample resets the count.
            if (analyzeDiskInfo.DiskFragment.CurrentRate >= sgDiskFragmentCheckRate)
            {
                analyzeDiskInfo.DiskFragment.UpdateCount++;

                if (analyzeDiskInfo.DiskFragment.ErrorFlag)
                {
                    return;
                }
                if (analyzeDiskInfo.DiskFragment.UpdateCount >= sgDiskFragmentCheckCount)
                {
                    analyzeDiskInfo.DiskFragment.ErrorFlag = true;
                    if (!analyzeDiskInfo.DiskFragment.OldErrorFlag)
                    {
                        analyzeDiskInfo.DiskFragment.ErrorTime = disk.CollectTime;
                    }
                    AddLeakDisk(analyzeDiskInfo);
                }
            }
            else
            {
                analyzeDiskInfo.DiskFragment.UpdateCount = 0;
            } // end if bigger than check rate
        }

        /// <summary>
        /// 断片化ディスク登録
        /// </summary>
        /// <param name="analyzeDiskInfo">AnalyzeDiskInfo</param>
        private void AddLeakDisk(AnalyzeDiskInfo analyzeDiskInfo)
        {
            // A drive is added only when no result with the same drive letter is in the list yet.
            if (analyzeDiskResultList.FindIndex(delegate(AnalyzeDiskResult analyzeDiskResult)
            {
                return analyzeDiskResult.DriveLetter.Equals(analyzeDiskInfo.DriveLetter);
            }) == -1)
            {
                // The result takes ResourceName from the stored disk record.
                AnalyzeDiskResult analyzeResult = new AnalyzeDiskResult(analyzeDiskInfo.DriveLetter, analyzeDiskInfo.ResourceName);
                LogUtilCLP.Trace(string.Format(Resource.AddedLeakDisk, analyzeDiskInfo.DriveLetter));
                analyzeDiskResultList.Add(analyzeResult);
            }
        }
        #endregion
    }
}
