/*
 * Runs system resource monitoring on one background thread. Start initializes logging and
 * configuration, writes one WMIErr record per CollectCoreWmiName value and launches Worker. Stop
 * signals stopEvent, joins the thread and deletes leftover event control files, so Stop needs an
 * earlier Start. Each Worker pass runs Cycle, which collects data, stores a snapshot, analyzes the
 * newest snapshot and runs one action per configured resource. Until the next pass, the same
 * thread checks about once a second for event control files that switch background mode, flush the
 * snapshots to XML or reload the configuration.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Caltetix.HA.MidBase.Core;
using Caltetix.HA.MidBase.Provider;
using Caltetix.HA.MidBase.Util;
using Caltetix.HA.SystemResourceMonitor.CommonFunction;
using Caltetix.HA.SystemResourceMonitor.ConfigurationFileFunction;
using Caltetix.HA.SystemResourceMonitor.ConfigurationFunction;
using Caltetix.HA.SystemResourceMonitor.OperationFunction;
using Dao = Caltetix.HA.SystemResourceMonitor.ConfigurationFunction.Dao;

namespace Caltetix.HA.SystemResourceMonitor.MonitorFunction
{
    /// <summary>
    /// システム資源監視の本体です。
    /// MONITOR_INTERVAL ごとに収集・解析・対処を行い、その合間に起動操作記録用ファイル(clpsraadmin)を処理します。
    /// </summary>
    public class SRMMonitor
    {
        /// <summary>
        /// 起動操作記録用ファイルの確認間隔(秒)
        /// </summary>
        private const int FileCheckInterval = 1;

        /// <summary>
        /// 監視結果XMLのバージョン
        /// </summary>
        private const string MonitorXMLVersion = "1";

        /// <summary>
        /// コレクト結果(システム・プロセス)
        /// </summary>
        private static CollectInfoList collectInfoList = new CollectInfoList(1);

        /// <summary>
        /// コレクト結果(ディスク容量)
        /// </summary>
        private static CollectInfoList diskCollectInfoList = new CollectInfoList(1);

        /// <summary>
        /// 監視スレッド
        /// </summary>
        private static Thread workerThread;

        /// <summary>
        /// 監視停止の通知
        /// </summary>
        private static ManualResetEvent stopEvent = new ManualResetEvent(false);

        /// <summary>
        /// 監視を開始します。
        /// </summary>
        public static void Start()
        {
            // LoadConfiguration runs on the caller's thread, so an unreadable configuration throws
            // SGFileReadException out of Start before any thread is created.
            LogUtilCLP.Init();
            Configuration.Init();
            LoadConfiguration();

            // WMIクラスごとのエラー状態
            foreach (CollectCoreWmiName name in Enum.GetValues(typeof(CollectCoreWmiName)))
            {
                WMIErr info = new WMIErr();
                info.WmiClassName = name.ToString();
                new Dao.WMIErr().Create(info);
            }

            // Reset lets Start follow an earlier Stop; an event that was still set would end the
            // new Worker before its first cycle.
            stopEvent.Reset();
            workerThread = new Thread(Worker);
            workerThread.Start();
        }

        /// <summary>
        /// 監視を停止し、残っている起動操作記録用ファイルを削除します。
        /// </summary>
        public static void Stop()
        {
            // Set comes before Join, and Join then waits until the Worker loop sees the event;
            // that may not happen until a running Cycle finishes, since Cycle never checks
            // stopEvent.
            stopEvent.Set();
            workerThread.Join();
            try
            {
                EventControl.AllDeleteFile();
            }
            catch (DeleteOperationException ex)
            {
                // The failure is logged rather than rethrown, so LogUtilCLP.Term still runs.
                LogUtilCLP.Error("Delete failed: " + string.Join(", ", ex.FileNames.ToArray()));
            }
            LogUtilCLP.Term();
        }

        /// <summary>
        /// 収集結果(システム・プロセス)を hasrm_monitor_list.xml に出力します。
        /// </summary>
        /// <param name="path">出力先フォルダ</param>
        public static void OutputXml(string path)
        {
            // File size and count come from ANALYZE_FILE_SIZE and ANALYZE_FILE_NUM; int.Parse
            // throws on a non-numeric value, which on the Flush path is caught and logged by
            // Worker.
            XMLCommon xmlCommon = new XMLCommon(GetOutputFile(path, "hasrm_monitor_list.xml"), XMLMode.Write,
                int.Parse(ConfigurationFile.HaSrmConfig.GetValue("ANALYZE_FILE_SIZE")),
                int.Parse(ConfigurationFile.HaSrmConfig.GetValue("ANALYZE_FILE_NUM")), true, false);
            xmlCommon.SetStartElement("hasrm_monitor_list");
            // Writes every stored snapshot, in the order GetAllCollectList yields them, each as
            // one Monitor element with its own Header.
            foreach (CollectInfo collectInfo in collectInfoList.GetAllCollectList())
            {
                xmlCommon.SetStartElement("Monitor");
                SetHeader(xmlCommon, collectInfo.Time);
                // The indexer throws KeyNotFoundException for a missing key; every snapshot that
                // Cycle stores has both the OSystem and Process keys.
                foreach (ITable table in collectInfo.Collects[TableName.OSystem.ToString()])
                {
                    OSystem os = (OSystem)table;
                    xmlCommon.SetStartElement("System");
                    xmlCommon.SetElementString("CollectTime", os.CollectTime);
                    xmlCommon.SetElementString("CPUUtilization", os.CPUUtilization.ToString());
                    xmlCommon.SetElementString("MemoryCurrentSize", os.MemoryCurrentSize.ToString());
                    xmlCommon.SetElementString("TotalVisibleMemorySize", os.TotalVisibleMemorySize.ToString());
                    xmlCommon.SetElementString("SwapCurrentSize", os.SwapCurrentSize.ToString());
                    xmlCommon.SetElementString("TotalSwapSpaceSize", os.TotalSwapSpaceSize.ToString());
                    xmlCommon.SetElementString("NumberOfProcesses", os.NumberOfProcesses.ToString());
                    xmlCommon.SetElementString("ThreadCurrentCount", os.ThreadCurrentCount.ToString());
                    xmlCommon.SetElementString("FileCurrentCount", os.FileCurrentCount.ToString());
                    xmlCommon.SetEndElement();
                }
                xmlCommon.SetStartElement("ProcessList");
                foreach (ITable table in collectInfo.Collects[TableName.Process.ToString()])
                {
                    Process process = (Process)table;
                    xmlCommon.SetStartElement("Process");
                    xmlCommon.SetElementString("PID", process.ProcessId.ToString());
                    xmlCommon.SetElementString("Name", process.Name);
                    xmlCommon.SetElementString("CreationDate", process.CreationDate);
                    // CPUUtilization is a settable Process property and is written with whatever
                    // value it holds, which is 0 if nothing assigned it.
                    xmlCommon.SetElementString("CPUUtilization", process.CPUUtilization.ToString());
                    xmlCommon.SetElementString("VirtualSize", process.VirtualSize.ToString());
                    xmlCommon.SetElementString("ThreadCount", process.ThreadCount.ToString());
                    xmlCommon.SetElementString("HandleCount", process.HandleCount.ToString());
                    xmlCommon.SetEndElement();
                }
                // The first call closes ProcessList and the second closes Monitor; each
                // SetStartElement needs one matching SetEndElement.
                xmlCommon.SetEndElement();
                xmlCommon.SetEndElement();
            }
            xmlCommon.SetEndElement();
            xmlCommon.Close("hasrm_monitor_list");
        }

        /// <summary>
        /// ディスク容量の収集結果を hasrm_diskcapacity_monitor_list.xml に出力します。
        /// </summary>
        /// <param name="path">出力先フォルダ</param>
        public static void OutputXmlDiskCapacity(string path)
        {
            // Disk output takes its file size and count from the DISKCAPACITY option section, not
            // from the top-level keys that OutputXml uses.
            Values diskCapacity = ConfigurationFile.HaSrmConfig.GetOptionValue("DISKCAPACITY");
            XMLCommon xmlCommon = new XMLCommon(GetOutputFile(path, "hasrm_diskcapacity_monitor_list.xml"), XMLMode.Write,
                int.Parse(diskCapacity.GetValue("ANALYZE_FILE_SIZE")), int.Parse(diskCapacity.GetValue("ANALYZE_FILE_NUM")), true, false);
            xmlCommon.SetStartElement("hasrm_diskcapacity_monitor_list");
            foreach (CollectInfo collectInfo in diskCollectInfoList.GetAllCollectList())
            {
                xmlCommon.SetStartElement("Monitor");
                SetHeader(xmlCommon, collectInfo.Time);
                xmlCommon.SetStartElement("MountList");
                foreach (ITable table in collectInfo.Collects[TableNameDiskCapacity.DiskMonCapacity.ToString()])
                {
                    DiskMonCapacity disk = (DiskMonCapacity)table;
                    xmlCommon.SetStartElement("Mount");
                    xmlCommon.SetElementString("CollectTime", disk.CollectTime);
                    xmlCommon.SetElementString("DriveLetter", disk.DriveLetter);
                    xmlCommon.SetElementString("DriveType", disk.DriveType);
                    xmlCommon.SetElementString("DriveFormat", disk.DriveFormat);
                    xmlCommon.SetElementString("Status", disk.Status.ToString());
                    xmlCommon.SetElementString("AvailableFreeSpace", disk.AvailableFreeSpace.ToString());
                    xmlCommon.SetElementString("TotalFreeSpace", disk.TotalFreeSpace.ToString());
                    xmlCommon.SetElementString("TotalSize", disk.TotalSize.ToString());
                    xmlCommon.SetEndElement();
                }
                xmlCommon.SetEndElement();
                xmlCommon.SetEndElement();
            }
            xmlCommon.SetEndElement();
            xmlCommon.Close("hasrm_diskcapacity_monitor_list");
        }

        /// <summary>
        /// 監視スレッド: 収集・解析・対処を行い、次の周期まで起動操作記録用ファイルを確認します。
        /// </summary>
        private static void Worker()
        {
            // WaitOne(0) tests the event without blocking, so once Stop has been called the loop
            // exits before starting another cycle.
            while (!stopEvent.WaitOne(0))
            {
                try
                {
                    Cycle();
                }
                catch (Exception ex)
                {
                    // An exception in one cycle is logged and the loop goes on, so the next cycle
                    // still runs.
                    LogUtilCLP.Error(ex.ToString());
                }
                // The interval counts from the end of Cycle: with MONITOR_INTERVAL at 60 and a 5 s
                // cycle, cycles start about 65 s apart. It is parsed again on each pass, so a
                // Reload changes the next wait.
                DateTime next = DateTime.Now.AddSeconds(uint.Parse(ConfigurationFile.HaSrmConfig.GetValue("MONITOR_INTERVAL")));
                // Each WaitOne blocks for up to one second and returns true once stop is set,
                // ending the wait early; otherwise CheckEventControl runs, so a 60 s interval
                // gives about 60 checks, the first one second after the cycle.
                while (DateTime.Now < next && !stopEvent.WaitOne(FileCheckInterval * 1000))
                {
                    try
                    {
                        CheckEventControl();
                    }
                    catch (Exception ex)
                    {
                        LogUtilCLP.Error(ex.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// 1周期分の収集・解析・対処を行います。
        /// </summary>
        private static void Cycle()
        {
            // Collectors fill the DAO tables first, and the snapshot below reads those tables, so
            // this order matters.
            foreach (ICollect collect in SRMOperationFactory.Collect())
            {
                collect.Invoke();
            }
            // Each table's rows are copied into a new list now, so the snapshot keeps this cycle's
            // set of rows after the tables are refilled.
            Dictionary<string, List<ITable>> collects = new Dictionary<string, List<ITable>>();
            collects[TableName.OSystem.ToString()] = new List<ITable>(new Dao.OSystem().Enumerate());
            collects[TableName.PerfOSSystem.ToString()] = new List<ITable>(new Dao.PerfOSSystem().Enumerate());
            collects[TableName.PerfOSProcessor.ToString()] = new List<ITable>(new Dao.PerfOSProcessor().Enumerate());
            collects[TableName.PerfProcProcess.ToString()] = new List<ITable>(new Dao.PerfProcProcess().Enumerate());
            collects[TableName.Process.ToString()] = new List<ITable>(new Dao.Process().Enumerate());
            collects[TableName.Disk.ToString()] = new List<ITable>(new Dao.Disk().Enumerate());
            collectInfoList.AddCollectList();
            collectInfoList.SetCollectList(new CollectInfo(DateTime.Now, collects));
            // The analyzer receives GetNewCollectList after the new snapshot has been set; Invoke
            // turns a missing operation, or a run without an AnalyseException, into null.
            AnalyseException analyzeResult = Invoke(SRMOperationFactory.Analyze(collectInfoList.GetNewCollectList()));

            foreach (IDiskCollect diskCollect in SRMOperationFactory.CollectDiskCapacity())
            {
                diskCollect.Invoke();
            }
            Dictionary<string, List<ITable>> diskCollects = new Dictionary<string, List<ITable>>();
            diskCollects[TableNameDiskCapacity.DiskMonCapacity.ToString()] = new List<ITable>(new Dao.DiskMonCapacity().Enumerate());
            diskCollectInfoList.AddCollectList();
            diskCollectInfoList.SetCollectList(new CollectInfo(DateTime.Now, diskCollects));
            AnalyseException diskAnalyzeResult = Invoke(SRMOperationFactory.DiskAnalyze(diskCollectInfoList.GetNewCollectList()));

            // 解析で見つかった異常を監視リソースごとに対処する
            List<AnalyzeResult> results = new List<AnalyzeResult>();
            // These defaults of empty lists and false mean that, with no findings, every
            // configured resource still gets its action, with empty input.
            bool systemResult = false;
            List<AnalyzeDiskResult> diskResults = new List<AnalyzeDiskResult>();
            List<AnalyzeDiskResult> diskCapacityResults = new List<AnalyzeDiskResult>();
            if (analyzeResult != null)
            {
                results.AddRange(analyzeResult.AnalyzeResultDict.Values);
                systemResult = analyzeResult.AnalyzeSystemResult;
                // AnalyzeDiskResultList comes from the system analysis;
                // AnalyzeDiskCapacityResultList comes from the disk-capacity analysis below.
                diskResults = analyzeResult.AnalyzeDiskResultList;
            }
            if (diskAnalyzeResult != null)
            {
                diskCapacityResults = diskAnalyzeResult.AnalyzeDiskCapacityResultList;
            }
            foreach (HaSrmAnalyze haSrmAnalyze in ConfigurationFile.HaSrmAnalyzeConfigList)
            {
                Invoke(SRMOperationFactory.Action(results, systemResult, diskResults, diskCapacityResults, haSrmAnalyze));
            }
        }

        /// <summary>
        /// 操作を実行し、解析結果の例外を返します。
        /// </summary>
        /// <param name="operation">操作(プロバイダが無い場合はnull)</param>
        /// <returns>解析結果(異常なしはnull)</returns>
        private static AnalyseException Invoke(IOperation operation)
        {
            // A null operation is treated like an analysis with no findings.
            if (operation == null)
            {
                return null;
            }
            operation.Invoke();
            // as gives null for an Exception of any other type, or for none, so such a run counts
            // as having no findings.
            return operation.Exception as AnalyseException;
        }

        /// <summary>
        /// 起動操作記録用ファイルを処理し、処理したファイルを削除します。
        /// </summary>
        private static void CheckEventControl()
        {
            foreach (EventControl eventControl in EventControl.CheckEventControlFile())
            {
                // continue also skips DeleteFile below, so Unknown entries are left in place.
                if (eventControl.Type == EventControlType.Unknown)
                {
                    continue;
                }
                LogUtilCLP.Trace("EventControl " + eventControl.Name);
                if (eventControl.isValid)
                {
                    switch (eventControl.Type)
                    {
                        // Start maps to BackGroundOff and Stop maps to BackGroundOn for the named
                        // monitor resource.
                        case EventControlType.Start:
                            Common.BackGroundOff(eventControl.Monname);
                            break;
                        case EventControlType.Stop:
                            Common.BackGroundOn(eventControl.Monname);
                            break;
                        case EventControlType.Flush:
                            // Both files go to the same OUTPUT_DATA_FILE_PATH; GetOutputFile falls
                            // back to another folder when that one does not exist.
                            string path = ConfigurationFile.HaSrmConfig.GetValue("OUTPUT_DATA_FILE_PATH");
                            OutputXml(path);
                            OutputXmlDiskCapacity(path);
                            break;
                        case EventControlType.Reload:
                            // If the reload throws, the exception leaves the loop before
                            // DeleteFile, so this file stays, and later entries of the same pass
                            // are not handled in it.
                            LoadConfiguration();
                            break;
                    }
                }
                // Each handled file is deleted, so its request is carried out once.
                eventControl.DeleteFile();
            }
        }

        /// <summary>
        /// 設定ファイルを読み込み、監視リソースをバックグランドで登録します。
        /// </summary>
        private static void LoadConfiguration()
        {
            // A failed Load throws only when HaSrmConfig is still null; if it holds a value,
            // execution continues with that value.
            if (!ConfigurationFile.Load() && ConfigurationFile.HaSrmConfig == null)
            {
                throw new SGFileReadException("clp.conf");
            }
            foreach (HaSrmAnalyze haSrmAnalyze in ConfigurationFile.HaSrmAnalyzeConfigList)
            {
                Common.AddBackGround(haSrmAnalyze.GetResourceName(), haSrmAnalyze.GetResourceType());
            }
        }

        /// <summary>
        /// 出力ファイルのパスを返します。出力先が無い場合はインストールパス配下のdataです。
        /// </summary>
        private static string GetOutputFile(string path, string fileName)
        {
            // If path does not exist, for example when "D:\srm" is missing, output goes to
            // <install path>\data\hasrm_monitor_list.xml; CreateDirectory does nothing when data
            // already exists.
            if (!Directory.Exists(path))
            {
                path = Path.Combine(Common.GetInstallPath(), "data");
                Directory.CreateDirectory(path);
            }
            return Path.Combine(path, fileName);
        }

        /// <summary>
        /// ヘッダー部を書き込みます。
        /// </summary>
        private static void SetHeader(XMLCommon xmlCommon, DateTime time)
        {
            TimeSpan offset = TimeZoneInfo.Local.GetUtcOffset(time);
            xmlCommon.SetStartElement("Header");
            xmlCommon.SetElementString("Version", MonitorXMLVersion);
            xmlCommon.SetElementString("HostName", Common.GetHostName());
            xmlCommon.SetElementString("OsName", Common.GetOsName());
            // Seconds since the Unix epoch in UTC; the cast to ulong drops the fraction, so 90.7 s
            // after the epoch gives 90.
            xmlCommon.SetElementString("TickTime", ((ulong)(time.ToUniversalTime() - new DateTime(1970, 1, 1)).TotalSeconds).ToString());
            xmlCommon.SetElementString("DateTime", time.ToString("yyyy/MM/dd HH:mm:ss"));
            // The "hh\:mm" format drops the sign of a negative TimeSpan, so the sign is added in
            // front: an offset of -5:30 gives "-05:30", and +9:00 gives "+09:00".
            xmlCommon.SetElementString("Timezone", (offset >= TimeSpan.Zero ? "+" : "-") + offset.ToString("hh\\:mm"));
            xmlCommon.SetEndElement();
        }
    }
}
