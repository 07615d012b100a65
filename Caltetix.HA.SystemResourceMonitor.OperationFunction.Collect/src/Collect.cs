/*
 * Collects one round of operating-system and process resource data from WMI, stores it in DAO
 * tables, then derives CPU utilization, memory and handle figures from it. Worker empties the
 * per-round tables in CollectInit, queries each WMI class in CollectCoreWmiName order, writes
 * every instance stamped with the same cTime, and keeps per-class error state in WMIErr rows.
 * CollectAddition then reads the rows back by cTime and compares raw CPU counters with the
 * previous round's values kept in the CPU-time tables. It updates the process and OS rows and,
 * unless IsBackGroundAll reports true, passes tick, system CPU and memory to the native
 * rdcomu_trans. The static fields keep their values across instances and rounds.
 */
using System;
using System.Runtime.InteropServices;
using Caltetix.HA.MidBase.Provider;
using Caltetix.HA.SystemResourceMonitor.ConfigurationFunction;
using Caltetix.HA.SystemResourceMonitor.WmiWrapper;
using Dao = Caltetix.HA.SystemResourceMonitor.ConfigurationFunction.Dao;
using Caltetix.HA.SystemResourceMonitor.CommonFunction;
using System.Text.RegularExpressions;
using System.Threading;
using Caltetix.HA.MidBase.Util;

namespace Caltetix.HA.SystemResourceMonitor.OperationFunction
{
    public class Collect : OperationBase, ICollect
    {
        /// <summary>
        /// Stays true until the first CheckSmartFOStatus call. Because it is static, that first
        /// call is shared by every Collect instance.
        /// </summary>
        private static bool firstCheck = true;
        /// <summary>
        /// Largest count of processor instances without "_Total" seen in any round. It only grows
        /// and divides each process's CPU utilization. While it is 0, process utilization is
        /// reported as 0.
        /// </summary>
        private static uint maxCpuCount = 0; //10/03/24 Add by V3.0.0 (ZD022-006)
        /// <summary>
        /// Last value returned by rdcomu_trans. It is handed to CheckSmartFOStatus to decide
        /// whether to log.
        /// </summary>
        private int clprdcomuReturnFlag;
        /// <summary>
        /// Return value of the previous rdcomu_trans call, kept so that only changes in it are
        /// logged.
        /// </summary>
        private static int smartFOStatus;

        #region //daoClass
        /// <summary>
        /// CollectAddition assigns these fields. Worker and CollectInit declare locals with the
        /// same names inside switch cases, and those locals hide the fields.
        /// </summary>
        private Dao.OSystem daoOSystem;
        private Dao.PerfOSSystem daoPerfOSSystem;
        private Dao.Process daoProcess;
        private Dao.PerfProcProcess daoPerfProcProcess;
        private Dao.PerfOSProcessor daoPerfOSProcessor;
        private Dao.SystemCpuTimeInfo daoSystemCpuTimeInfo;
        private Dao.ProcessCpuTimeInfo daoProcessCpuTimeInfo;
        private Dao.WMIErr daoWmiErr;
        #endregion
        /// <summary>
        /// UTC collection time as a span since 1970-01-01. Its whole seconds become TickTime and
        /// the tick argument of rdcomu_trans.
        /// </summary>
        private TimeSpan nowticktime;
        /// <summary>
        /// UTC offset text such as "+09:00" or "-05:30", built in Worker.
        /// </summary>
        private string timezone;

        /// <summary>
        /// Receives the tick in seconds, the system CPU utilization percent, and free and total
        /// visible memory. Its int result is compared between rounds by CheckSmartFOStatus.
        /// </summary>
        [DllImport("clprdcomu.dll", EntryPoint = "rdcomu_trans")]
        private static extern int rdcomu_trans(long tick, double cpu_util, ulong mem_free, ulong mem_total);

        /// <summary>
        /// Runs one collection round. It clears the tables, queries every WMI class, records
        /// failures, updates the CPU count, and then calls CollectAddition with this round's cTime.
        /// </summary>
        protected override void Worker()
        {
            LogUtilCLP.Trace(Resource.CollectStart);

            //collect start
            CollectInit();
            // Both times are taken once, so every row and derived value of this round refers to
            // the same instant.
            DateTime local = DateTime.Now;  // メトリック収集基準時刻(local)
            DateTime utc = DateTime.UtcNow;  // メトリック収集基準時刻(utc)
            //1970年1月1日00時00分00秒
            DateTime dtbase = new DateTime(1970, 01, 01, 00, 00, 00);
            // For example, 1970-01-01 00:01:40 UTC gives a TotalSeconds of 100.
            nowticktime = utc - dtbase;

            // Timezone取得
            TimeSpan utcOffset = TimeZoneInfo.Local.GetUtcOffset(local);
            timezone = String.Empty;
            // The sign comes from the whole offset, and hours and minutes are written without it.
            if (utcOffset >= TimeSpan.Zero)
            {
                timezone = "+";
            }
            else
            {
                timezone = "-";
            }
            // The "hh\:mm" format writes the offset's magnitude without a sign. For example,
            // -5h30m gives "05:30", so timezone becomes "-05:30", and +9h gives "+09:00".
            timezone += utcOffset.ToString("hh\\:mm");

            // This string is passed to every row constructor in the loop below and later used as
            // the read key in CollectAddition. All rows of one round must carry the same value.
            string cTime = local.ToString("yyyy/MM/dd HH:mm:ss");
            bool isWindows6 = false;
            OperatingSystem env = Environment.OSVersion;
            // Version 6.1 or later, meaning major 7 and up or 6 with minor 1 and up, selects the
            // ProcessorInformation class instead of PerfOS_Processor. Only one of the two is
            // queried each round, and both fill the same PerfOSProcessor table.
            if (env.Version.Major >= 7 || (env.Version.Major == 6 && env.Version.Minor >= 1))
            {
                isWindows6 = true;
            }
            //10/03/24 Add Start by V3.0.0 (ZD022-006)
            uint cpuCount = 0;
            //10/03/24 Add End by V3.0.0 (ZD022-006)
            // +HeartBeat/Trend 1.0.0 Mod Start
            foreach (CollectCoreWmiName enu in Enum.GetValues(typeof(CollectCoreWmiName)))
            {
                // V4.4.0-0706 Mod Start
                if (enu == CollectCoreWmiName.Win32_PerfRawData_PerfOS_Processor && isWindows6)
                {
                    continue;
                }
                else if (enu == CollectCoreWmiName.Win32_PerfRawData_Counters_ProcessorInformation && !isWindows6)
                {
                    continue;
                }
                // V4.4.0-0706 Mod End
                LogUtilCLP.Trace(string.Format(Resource.WMIissued, enu));
                // OldErrorFlag keeps last round's flag before it is cleared. A failure that
                // repeats in consecutive rounds is then only traced, while a new one goes to the
                // error log and the event log.
                daoWmiErr = new Dao.WMIErr();
                WMIErr info = daoWmiErr.Read(enu.ToString());
                info.ErrSituation.OldErrorFlag = info.ErrSituation.ErrorFlag;
                info.ErrSituation.ErrorFlag = false;
                try
                {
                    // Each returned instance gets its own DAO object and row.
                    foreach (Wmi wmi in Wmi.GetWmi(enu.ToString()))
                    {
                        switch (enu)
                        {
                            case CollectCoreWmiName.Win32_PerfRawData_PerfOS_Processor:
                            case CollectCoreWmiName.Win32_PerfRawData_Counters_ProcessorInformation:
                                Dao.PerfOSProcessor daoPerfOSProcessor = new Dao.PerfOSProcessor();
                                daoPerfOSProcessor.Create(new PerfOSProcessor(wmi.WmiObject, cTime));
                                //10/03/24 Add Start by V3.0.0 (ZD022-006)
                                if (!wmi.WmiObject["Name"].Contains("_Total"))
                                {
                                    cpuCount++;
                                }
                                //10/03/24 Add End by V3.0.0 (ZD022-006)
                                break;
                            case CollectCoreWmiName.Win32_PerfRawData_PerfProc_Process:
                                Dao.PerfProcProcess daoPerfProcProcess = new Dao.PerfProcProcess();
                                daoPerfProcProcess.Create(new PerfProcProcess(wmi.WmiObject, cTime));
                                break;
                            case CollectCoreWmiName.Win32_Process:
                                Dao.Process daoProcess = new Dao.Process();
                                daoProcess.Create(new Process(wmi.WmiObject, cTime));
                                break;
                            case CollectCoreWmiName.Win32_OperatingSystem:
                                Dao.OSystem daoOSystem = new Dao.OSystem();
                                daoOSystem.Create(new OSystem(wmi.WmiObject, cTime));
                                break;
                            case CollectCoreWmiName.Win32_PerfRawData_PerfOS_System:
                                Dao.PerfOSSystem daoPerfOSSystem = new Dao.PerfOSSystem();
                                daoPerfOSSystem.Create(new PerfOSSystem(wmi.WmiObject, cTime));
                                break;
                        }
                    }
                    // Pauses half a second after a class is read completely. The error counter is
                    // reset only on success; a failing query jumps to the catch block and skips
                    // both steps.
                    Thread.Sleep(500);
                    info.WmiErrCount = 0;
                }
                catch (WmiException ex)
                {
                    // Logs to the error log and event log only when the previous round of this
                    // class did not fail.
                    if (!info.ErrSituation.OldErrorFlag)
                    {
                        LogUtilCLP.Error(string.Format(Resource.WMIErr,
                                                        ex.ErrorMsg,
                                                        ex.ErrorID,
                                                        ex.ClassName));

                        // V3.3.0 ZD025-006 Mod Start
                        // Windows2008以降用にイベントログのメッセージ番号の修正(旧：-1085734844 → 修正後:-1073721516)
                        uint logID = 0xC0004F54;
                        bool isInc = true;
                        // V3.3.0 ZD025-006 Mod End

                        string[] vals = { ex.ErrorMsg,
                                          ex.ErrorID.ToString(),
                                          ex.ClassName };
                        LogUtilCLP.EventLog(logID, isInc, vals);
                    }
                    else
                    {
                        LogUtilCLP.Trace(string.Format(Resource.WMIErr,
                                                        ex.ErrorMsg,
                                                        ex.ErrorID,
                                                        ex.ClassName));
                    }
                    // Marks this round as failed, so the next failure of the same class is only
                    // traced.
                    info.ErrSituation.ErrorFlag = true;

                    // An ErrorID equal to any value of ErrorWMIReturnCode sets EndFlag and leaves
                    // WmiErrCount as it is. Any other error adds one to the count for each failing
                    // round.
                    foreach (uint num in Enum.GetValues(typeof(ErrorWMIReturnCode)))
                    {
                        if (num == ex.ErrorID)
                        {
                            info.EndFlag = true;
                            break;
                        }
                    }
                    if (!info.EndFlag)
                    {
                        info.WmiErrCount++;
                    }
                }
                // The error record is saved whether or not the query failed.
                daoWmiErr.Update(info);
            }

            //10/03/24 Add Start by V3.0.0 (ZD022-006)
            if (cpuCount != 0 && maxCpuCount < cpuCount)
            {
                //最大CPU数を更新
                maxCpuCount = cpuCount;
            }
            //10/03/24 Add End by V3.0.0 (ZD022-006)
            CollectAddition(cTime);
            LogUtilCLP.Trace(Resource.CollectEnd);
        }
        // +HeartBeat/Trend 1.0.0 Mod End

        private void CollectInit()
        {
            // Clears the per-round table of each WMI class before the new round is written, so
            // reads by cTime see only fresh rows. The two processor classes share one table, so it
            // is truncated once for each of them.
            foreach (CollectCoreWmiName enu in Enum.GetValues(typeof(CollectCoreWmiName)))
            {
                switch (enu)
                {
                    case CollectCoreWmiName.Win32_Process:
                        Dao.Process daoProcess = new Dao.Process();
                        daoProcess.Truncate();
                        break;
                    case CollectCoreWmiName.Win32_PerfRawData_PerfOS_Processor:
                    case CollectCoreWmiName.Win32_PerfRawData_Counters_ProcessorInformation:
                        Dao.PerfOSProcessor daoPerfOSProcessor = new Dao.PerfOSProcessor();
                        daoPerfOSProcessor.Truncate();
                        break;
                    case CollectCoreWmiName.Win32_PerfRawData_PerfProc_Process:
                        Dao.PerfProcProcess daoPerfProcProcess = new Dao.PerfProcProcess();
                        daoPerfProcProcess.Truncate();
                        break;
                    case CollectCoreWmiName.Win32_OperatingSystem:
                        Dao.OSystem daoOSystem = new Dao.OSystem();
                        daoOSystem.Truncate();
                        break;
                    case CollectCoreWmiName.Win32_PerfRawData_PerfOS_System:
                        Dao.PerfOSSystem daoPerfOSSystem = new Dao.PerfOSSystem();
                        daoPerfOSSystem.Truncate();
                        break;
                }
            }

            // +HeartBeat/Trend 1.0.0 Add Start
            Dao.Disk daoDisk = new Dao.Disk();
            // The disk table is cleared here as well, although Worker does not fill it.
            daoDisk.Truncate();
            // +HeartBeat/Trend 1.0.0 Add End

        }

        /// <summary>
        /// Reads back this round's rows by cTime. It fills derived process fields and per-process
        /// CPU use, counts duplicate processes, prunes stale CPU baselines, and finally updates the
        /// OS row with system CPU, memory, threads, handles and tick.
        /// </summary>
        private void CollectAddition(String cTime)
        {
            uint cHandlecount = 0;
            uint sameProcCount = 0;

            //10/03/24 Add Start by V3.0.0 (ZD022-006)

            if (maxCpuCount == 0)
            {
                LogUtilCLP.Trace(Resource.NotCpuCount);
            }
            //10/03/24 Add End by V3.0.0 (ZD022-006)

            daoProcess = new Dao.Process();
            daoProcessCpuTimeInfo = new Dao.ProcessCpuTimeInfo();
            
            #region //プロセス情報の更新
            foreach (Process info in daoProcess.Enumerate())
            {
                // Sums the handle counts of all processes. The total becomes the OS row's
                // FileCurrentCount.
                cHandlecount += info.HandleCount;
                // プロセス引数情報の更新

                //コマンドラインをセットする
                if (info.CommandLine.Length == 0)
                {
                    // An empty command line yields an empty argument, so the duplicate count below
                    // uses the full name alone.
                    info.ProcessArgument = "";
                }
                else
                {
                    info.ProcessArgument = GetArgumentFromCommandLine(info.CommandLine);
                }
                //実行ファイルパスをセットする
                if (info.ExecutablePath.Length == 0)
                {
                    // When no executable path is known, Caption serves as the full name.
                    info.ProcessFullName = info.Caption;
                }
                else
                {
                    info.ProcessFullName = info.ExecutablePath;
                }

                // OSプロセス情報の更新（前回値は更新しない）

                //① CPU 使用率 CPUUtilization は、以下処理で更新を行う。
                daoPerfProcProcess = new Dao.PerfProcProcess();
                ProcessCpuTimeInfo cpuTimeInfo = new ProcessCpuTimeInfo();

                // 取得したCPU時間の総和(今回)
                ulong cNowTime = 0;
                // 取得したCPU時間の総和(前回)
                ulong cBeforeTime = 0;
                // システム時間の差分
                ulong cSysTime = 0;

                // ハンドル数及びシステム時間を取得する
                PerfProcProcess perfInfo = daoPerfProcProcess.Read(cTime, info.ProcessId);
                // 更新対象のプロセスの性能データを収集完了している場合、
                // TIME情報を更新する。
                if (perfInfo != null)
                {
                    // The previous baseline is keyed by id, caption and creation date. A reused
                    // process id with another creation date therefore counts as a new process.
                    cpuTimeInfo = daoProcessCpuTimeInfo.Read(info.ProcessId, info.Caption, info.CreationDate);

                    if(cpuTimeInfo != null)
                    {
                        cNowTime = perfInfo.PercentPrivilegedTime + perfInfo.PercentUserTime;
                        cBeforeTime = cpuTimeInfo.PercentPrivilegedTime + cpuTimeInfo.PercentUserTime;
                        cSysTime = perfInfo.Timestamp_Sys100NS - cpuTimeInfo.Timestamp_Sys100NS;

                        if (cSysTime > 0)
                        {
                            //10/03/24 Mod Start by V3.0.0 (ZD022-006)
                            if (maxCpuCount > 0)
                            {
                                // Converts counter growth into a percent of all CPUs. For example,
                                // counters rising by 2,000,000 while the timestamp rises by
                                // 10,000,000 with maxCpuCount 4 gives 2,000,000 × 100 / 10,000,000
                                // / 4 = 5. Integer division truncates the result.
                                info.CPUUtilization = (uint)((cNowTime - cBeforeTime) * 100 / cSysTime / maxCpuCount);

                                if (100 < info.CPUUtilization)
                                {
                                    info.CPUUtilization = 100;
                                }
                            }
                            else
                            {
                                info.CPUUtilization = 0;
                            }
                            //10/03/24 Mod End by V3.0.0 (ZD022-006)
                        }
                        else
                        {
                            LogUtilCLP.Trace(string.Format(Resource.CpuComputeException, info.ProcessId, info.Caption));
                            info.CPUUtilization = 0;
                        }
                        // These current counters become the baseline compared in the next round.
                        cpuTimeInfo.CPUUtilization = info.CPUUtilization;
                        cpuTimeInfo.PercentPrivilegedTime = perfInfo.PercentPrivilegedTime;
                        cpuTimeInfo.PercentUserTime = perfInfo.PercentUserTime;
                        cpuTimeInfo.Timestamp_Sys100NS = perfInfo.Timestamp_Sys100NS;
                        daoProcessCpuTimeInfo.Update(cpuTimeInfo);
                    }
                    else
                    {
                        // First sighting of this process: utilization is 0 and its counters are
                        // stored as the baseline.
                        info.CPUUtilization = 0;
                        ProcessCpuTimeInfo newInfo = new ProcessCpuTimeInfo();
                        newInfo.ProcessId = info.ProcessId;
                        newInfo.Caption = info.Caption;
                        newInfo.ProcessFullName = info.ProcessFullName;
                        newInfo.CreationDate = info.CreationDate;
                        newInfo.CPUUtilization = 0;
                        newInfo.PercentPrivilegedTime = perfInfo.PercentPrivilegedTime;
                        newInfo.PercentUserTime = perfInfo.PercentUserTime;
                        newInfo.Timestamp_Sys100NS = perfInfo.Timestamp_Sys100NS;
                        daoProcessCpuTimeInfo.Create(newInfo);
                    }
                }
                else
                {
                    // Without performance data this round, the last stored utilization is reported
                    // and the baseline is not advanced.
                    cpuTimeInfo = daoProcessCpuTimeInfo.Read(info.ProcessId, info.Caption, info.CreationDate);
                    if (cpuTimeInfo != null)
                    {
                        info.CPUUtilization = cpuTimeInfo.CPUUtilization;
                    }
                    else
                    {
                        info.CPUUtilization = 0;
                    }
                }
                daoProcess.Update(info);
            }
            #endregion

            #region //同一プロセスの重複数をカウント
            // Counts, for each process, the rows with the same full name plus argument, itself
            // included. A unique process gets 1, and two rows of "C:\a.exe" with " -x" get 2 each.
            foreach (Process info in daoProcess.Enumerate())
            {
                sameProcCount = 0;
                string infoName = info.ProcessFullName;
                if (info.ProcessArgument.Length != 0)
                {
                    infoName += info.ProcessArgument;
                }
                foreach (Process info2 in daoProcess.Enumerate())
                {
                    string info2Name = info2.ProcessFullName;
                    if (info2.ProcessArgument.Length != 0)
                    {
                        info2Name += info2.ProcessArgument;
                    }
                    if (infoName == info2Name)
                    {
                        sameProcCount++;
                    }
                }
                info.SameNameProcCount = sameProcCount;
                daoProcess.Update(info);
            }
            #endregion

            #region //プロセスCPU使用率用テーブルに残りゴミ情報を削除
            // Deletes baseline rows whose id, caption and creation date no longer match any
            // process row, so ended processes do not keep entries.
            foreach (ProcessCpuTimeInfo info in daoProcessCpuTimeInfo.Enumerate())
            {
                Process process = daoProcess.Read(info.ProcessId,
                                      info.Caption,
                                      info.CreationDate);
                if (process == null)
                {
                    daoProcessCpuTimeInfo.Delete(info);
                }
            }
            #endregion

            #region //システムのCPU使用率と無応答状態の更新
            daoOSystem = new Dao.OSystem();
            // Reads this round's OS row. Without it, none of the system figures or the native call
            // below happen.
            OSystem osInfo = daoOSystem.Read(cTime);
            if (osInfo == null)
            {
                LogUtilCLP.Trace(Resource.NotSystemData);
            }
            else
            {
                osInfo.OSName = osInfo.Caption + osInfo.CSDVersion;
                // Used memory is total minus free. For example, 8,000,000 total and 3,000,000 free
                // gives 5,000,000, in the units the row stores.
                osInfo.MemoryCurrentSize = osInfo.TotalVisibleMemorySize - osInfo.FreePhysicalMemory;
                osInfo.SwapCurrentSize = osInfo.SizeStoredInPagingFiles - osInfo.FreeSpaceInPagingFiles;
                daoPerfOSProcessor = new Dao.PerfOSProcessor();
                osInfo.CPUUtilization = 0;
                osInfo.CPUCount = 0;   // V3.0.0(ZD022-006)
                daoSystemCpuTimeInfo = new Dao.SystemCpuTimeInfo();

                ulong cNowTime = 0;
                ulong cBeforeTime = 0;
                ulong cSysTime = 0;
                bool isRead = false;
                bool isReadPerf = false;
                bool isReadPerfTotal = false;

                SystemCpuTimeInfo sysCpuTimeInfo = new SystemCpuTimeInfo();
                sysCpuTimeInfo.CPUUtilization = 0;
                sysCpuTimeInfo.PercentPrivilegedTime = 0;
                sysCpuTimeInfo.PercentUserTime = 0;
                sysCpuTimeInfo.Timestamp_Sys100NS = 0;

                // This table holds the previous round's system counters. After the loop, the last
                // row's values are the baseline, and isRead records that one exists.
                foreach (SystemCpuTimeInfo store in daoSystemCpuTimeInfo.Enumerate())
                {
                    isRead = true;

                    sysCpuTimeInfo.CPUUtilization = store.CPUUtilization;
                    sysCpuTimeInfo.PercentPrivilegedTime = store.PercentPrivilegedTime;
                    sysCpuTimeInfo.PercentUserTime = store.PercentUserTime;
                    sysCpuTimeInfo.Timestamp_Sys100NS = store.Timestamp_Sys100NS;

                    cBeforeTime = store.PercentPrivilegedTime + store.PercentUserTime;
                }

                foreach (PerfOSProcessor perf in daoPerfOSProcessor.Enumerate())
                {
                    isReadPerf = true; // V3.0.0(ZD022-006)
                    // Only the instance named exactly "_Total" yields system utilization. Unlike
                    // the per-process figure, it is not divided by the CPU count.
                    if (perf.Name == "_Total")
                    {
                        isReadPerfTotal = true;
                        if (isRead)
                        {
                            cNowTime = perf.PercentPrivilegedTime + perf.PercentUserTime;
                            cSysTime = perf.Timestamp_Sys100NS - sysCpuTimeInfo.Timestamp_Sys100NS;
                            if (cSysTime > 0)
                            {
                                // For example, counters rising by 6,000,000 over a timestamp rise
                                // of 10,000,000 give 60.
                                sysCpuTimeInfo.CPUUtilization = (uint)((cNowTime - cBeforeTime) * 100 / cSysTime);
                                sysCpuTimeInfo.PercentPrivilegedTime = perf.PercentPrivilegedTime;
                                sysCpuTimeInfo.PercentUserTime = perf.PercentUserTime;
                                sysCpuTimeInfo.Timestamp_Sys100NS = perf.Timestamp_Sys100NS;
                            }
                            else
                            {
                                // Timestamp_Sys100NSの差分がないのでCPU利用率の計算をしない。
                                LogUtilCLP.Trace(string.Format(Resource.SysCpuComputeException));
                            }
                        }
                        else
                        {
                            // With no earlier baseline, utilization is 0 and the current counters
                            // become the baseline for the next round.
                            sysCpuTimeInfo.CPUUtilization = 0;
                            sysCpuTimeInfo.PercentPrivilegedTime = perf.PercentPrivilegedTime;
                            sysCpuTimeInfo.PercentUserTime = perf.PercentUserTime;
                            sysCpuTimeInfo.Timestamp_Sys100NS = perf.Timestamp_Sys100NS;
                            LogUtilCLP.Trace(Resource.NotLastSysCpuTime);
                        }
                    }
                    else if (!perf.Name.Contains("_Total"))   // V3.0.0(ZD022-006)
                    {
                        //_Total以外のカウント
                        osInfo.CPUCount++;
                    }
                }

                // Only the reported value is capped at 100. The stored baseline keeps the uncapped
                // figure.
                if (sysCpuTimeInfo.CPUUtilization > 100)
                {
                    osInfo.CPUUtilization = 100;
                }
                else
                {
                    osInfo.CPUUtilization = sysCpuTimeInfo.CPUUtilization;
                }
                // Truncating before the Create keeps a single baseline row. If no "_Total"
                // instance was read, the old baseline is written back unchanged, or zeros if none
                // existed.
                daoSystemCpuTimeInfo.Truncate();
                daoSystemCpuTimeInfo.Create(sysCpuTimeInfo);

                // Distinguishes two traces: no processor rows at all, and processor rows without a
                // "_Total" instance.
                if (!isReadPerf && !isReadPerfTotal)
                {
                    LogUtilCLP.Trace(Resource.NotPerfProcData);
                }
                else if (isReadPerf && !isReadPerfTotal)
                {
                    LogUtilCLP.Trace(Resource.NotPerfSysTotalData);
                }

                daoPerfOSSystem = new Dao.PerfOSSystem();
                PerfOSSystem perfOSSystem = daoPerfOSSystem.Read(cTime);
                if (perfOSSystem == null)
                {
                    LogUtilCLP.Trace(Resource.NotPerfOSSystem);
                    osInfo.ThreadCurrentCount = 0;
                }
                else
                {
                    osInfo.ThreadCurrentCount = perfOSSystem.Threads;
                }
                osInfo.FileCurrentCount = cHandlecount;
                // Stores the whole seconds since 1970 as text, for example "100".
                osInfo.TickTime = ((ulong)nowticktime.TotalSeconds).ToString();

                // The native call is skipped when IsBackGroundAll returns true. Any exception it
                // throws is only traced, so the OS row below is still updated.
                if( !CommonFunction.Common.IsBackGroundAll() )
                {
                    try{
                        clprdcomuReturnFlag = rdcomu_trans(
                            (long)nowticktime.TotalSeconds,
                            osInfo.CPUUtilization,
                            osInfo.FreePhysicalMemory,
                            osInfo.TotalVisibleMemorySize);

                        // Logs the result only on the first call and whenever the return value
                        // differs from the previous round's.
                        if(CheckSmartFOStatus(clprdcomuReturnFlag)){
                            if( clprdcomuReturnFlag != 0 ){
                                LogUtilCLP.Trace("rdcomu_trans failed. return = " + clprdcomuReturnFlag.ToString());
                                LogUtilCLP.Trace(" + tick      = " + ((ulong)nowticktime.TotalSeconds).ToString() );
                                LogUtilCLP.Trace(" + cpu_util  = " + osInfo.CPUUtilization.ToString() );
                                LogUtilCLP.Trace(" + mem_total = " + osInfo.TotalVisibleMemorySize.ToString() );
                                LogUtilCLP.Trace(" + mem_free  = " + osInfo.FreePhysicalMemory.ToString() );
                            }else{
                                LogUtilCLP.Trace("rdcomu_trans success.");
                            }
                        }
                    }catch(Exception e){
                        LogUtilCLP.Trace("rdcomu_trans Exception. " + e.ToString() );
                    }
                }
                // Saves the derived fields on this round's OS row whether or not the native call
                // ran or succeeded.
                daoOSystem.Update(osInfo);
            }
            #endregion
        }

        #region //コマンドラインからプロセス引数を切り出す
        /// <summary>
        /// Group 1 matches either a double-quoted token, ending at the first closing quote, or a
        /// run of non-space characters. Group 2 takes the rest of the line, leading spaces
        /// included. "\"C:\Program Files\a.exe\" -x 1" gives " -x 1", and a line starting with a
        /// space gives the whole line.
        /// </summary>
        private string GetArgumentFromCommandLine(string str)
        {
            //コマンドライン分解用の正規表現を作成する
            Regex r = new Regex(@"(""[\s\S]+?""|\S*)( *.*)");

            //正規表現のパターンに当てはめる
            Match match = r.Match(str);

            if (!match.Success)
            {
                return "";
            }

            return match.Groups[2].ToString();
        }
        #endregion
        #region //SmartFO status check
        /// <summary>
        /// Returns true on the first call and whenever retFlag differs from the stored value, and
        /// false otherwise. It always stores retFlag. The sequence 0, 0, 3, 3, 0 gives true, false,
        /// true, false, true.
        /// </summary>
        public bool CheckSmartFOStatus(int retFlag){
            if(firstCheck)
            {
                firstCheck = false;
                smartFOStatus = retFlag;
                return true;
            }
            if(retFlag != smartFOStatus){
                smartFOStatus = retFlag;
                return true;
            }

            smartFOStatus = retFlag;
            return false;
        }
        #endregion
    }
}
