/*
 * Runs one disk-capacity analysis pass over the configured analysis resources, comparing collected
 * free-space samples with each mount point's RATE and SIZE thresholds and keeping per-drive
 * counters and flags in AnalyzeDiskCapacityInfo records. Worker calls DiskAnalyzeInit first, which
 * fills the fields every other method shares. CheckDiskResource clears each record's flags for the
 * run and passes each sample matched to a mount point to CheckDiskCapacity, which updates history,
 * sets error bits and collects hits through AddLeakDiskCapacity. Worker then writes two XML files,
 * the second by OutputAnalyzeResult from the stored records, and throws an AnalyseException when
 * any drive was flagged.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Caltetix.HA.SystemResourceMonitor.Analyze;
using Caltetix.HA.SystemResourceMonitor.CommonFunction;
using Caltetix.HA.SystemResourceMonitor.ConfigurationFileFunction;
using Caltetix.HA.SystemResourceMonitor.ConfigurationFunction;
using Caltetix.HA.SystemResourceMonitor.MonitorFunction;
using Caltetix.HA.MidBase.Util;

namespace Caltetix.HA.SystemResourceMonitor.OperationFunction
{
    /// <summary>
    /// ディスク容量監視異常検知処理クラスです。
    /// </summary>
    public class DiskAnalyze : MidBase.Provider.OperationBase, IDiskAnalyze
    {
        // ディスク容量監視リソース状態不正しきい値
        private const uint MONITORING_INVALID_COUNT = 20;

        /// <summary>
        /// Collected sample data handed in by the constructor; CheckDiskResource reads its
        /// DiskMonCapacity tables through CollectInfoList.GetCollectInfos on every resource it
        /// checks.
        /// </summary>
        private List<CollectInfo> diskCollectList = null;

        /// <summary>
        /// 保存先のパス
        /// </summary>
        private string outputPath;

        /// <summary>
        /// ディスク容量監視リソースXMLファイル名
        /// </summary>
        private string diskAnalyzeOutputFile = "hasrm_diskcapacity_analyze_list.xml";

        /// <summary>
        /// ディスク容量監視リソースXMLバージョン
        /// </summary>
        private string diskAnalyzeXMLVersion = "1";

        /// <summary>
        /// ホスト名
        /// </summary>
        private string HostName;

        /// <summary>
        /// OS名
        /// </summary>
        private string OsName;

        /// <summary>
        /// ディスク容量監視機能の"MONITOR_DISK_CAPACITY"
        /// </summary>
        private string sgMonitorDiskCapacity;

        /// <summary>
        /// ディスク容量監視異常検知結果リスト
        /// </summary>
        private List<AnalyzeDiskResult> analyzeDiskCapacityResultList;

        /// <summary>
        /// ディスク容量監視異常検知
        /// </summary>
        private ConfigurationFunction.Dao.AnalyzeDiskCapacityInfo daoAnalyzeDiskCapacityInfo;

        /// <summary>
        /// ディスク容量の監視するＭｏｕｎｔ
        /// </summary>
        private List<OptionValues> sgMountList;

        /// <summary>
        /// コンストラクタ。
        /// </summary>
        public DiskAnalyze(List<CollectInfo> diskCollectList)
        {
            // Only stores the list; configuration reading, the store object and the result list
            // are all set up later by DiskAnalyzeInit at the start of each Worker run.
            this.diskCollectList = diskCollectList;
        }

        /// <summary>
        /// 本処理を実行する
        /// </summary>
        protected override void Worker()
        {
            // The order matters: DiskAnalyzeInit must run first because it fills
            // sgMonitorDiskCapacity and creates the store object and result list used below. The
            // resource checks then update the stored records before both XML files are written
            // from them, and the exception that reports hits is thrown last, so the files are
            // written even when anomalies were found.
            LogUtilCLP.Trace(Resource.AnalyzeStart);

            DiskAnalyzeInit();
            foreach (HaSrmAnalyze sgResource in ConfigurationFile.HaSrmAnalyzeConfigList)
            {
                // Resources whose type is exactly "psrw" are skipped before the enable check, so
                // their stored records are neither reset nor analyzed in this pass.
                if (sgResource.GetResourceType() == "psrw")
                {
                    continue;
                }

                // MONITOR_DISK_CAPACITY must equal "ENABLE" exactly, since string Equals is
                // ordinal and case-sensitive. When it does not, no resource is checked, yet both
                // XML outputs and the final result check below still run.
                if (sgMonitorDiskCapacity.Equals("ENABLE"))
                {
                    CheckDiskResource(sgResource);
                }
            }
            // Each output has its own try block, so a failure writing the monitor list is only
            // traced and does not stop the analysis list from being written, and neither failure
            // prevents the anomaly exception at the end.
            try
            {
                // ディスク容量監視リソースXMLファイル保存
                SRMMonitor.OutputXmlDiskCapacity(outputPath);
            }
            catch(Exception ex)
            {
                // The fixed file name in this message is the monitor list written by SRMMonitor,
                // not diskAnalyzeOutputFile, which the second catch reports.
                LogUtilCLP.Trace(string.Format(Resource.FailedXMLOutput, "hasrm_diskcapacity_monitor_list.xml", ex.Message), ex);
            }
            try
            {
                //ディスク容量監視リソースを登録する
                OutputAnalyzeResult();
            }
            catch(Exception ex)
            {
                LogUtilCLP.Trace(string.Format(Resource.FailedXMLOutput, diskAnalyzeOutputFile, ex.Message), ex);
            }

            LogUtilCLP.Trace(Resource.AnalyzeEnd);

            //漏えいを検出している場合は、異常情報を返却する
            if (analyzeDiskCapacityResultList.Count > 0)
            {
                // Hits are reported by throwing rather than by a return value. The dictionary and
                // the first list are passed empty and the flag false; only the last list carries
                // the drive and resource pairs gathered by AddLeakDiskCapacity during this run,
                // each pair at most once.
                throw new AnalyseException(
                    (new Dictionary<uint, AnalyzeResult>()),
                    false,
                    new List<AnalyzeDiskResult>(),
                    analyzeDiskCapacityResultList);
            }
        }

        /// <summary>
        /// ディスク容量監視初期化
        /// </summary>
        private void DiskAnalyzeInit()
        {
            // ディスク監視リソースXMLファイル出力先パスの取得
            outputPath = ConfigurationFile.HaSrmConfig.GetValue("OUTPUT_DATA_FILE_PATH");
            // This value is only ever compared with "ENABLE" in Worker, so any other spelling or
            // case, such as "enable", turns disk capacity checking off for the whole run.
            sgMonitorDiskCapacity = ConfigurationFile.HaSrmConfig.GetOptionValue("DISKCAPACITY").GetValue("MONITOR_DISK_CAPACITY");
            LogUtilCLP.Trace(string.Format(Resource.DisplaySgParam, "OUTPUT_DATA_FILE_PATH", outputPath));
            LogUtilCLP.Trace(string.Format(Resource.DisplaySgParam, "MONITOR_DISK_CAPACITY", sgMonitorDiskCapacity));
            // Host and OS names are read once per run and used only in the Header of the analysis
            // XML.
            HostName = Common.GetHostName();
            OsName = Common.GetOsName();
            // A fresh store object and an empty result list are created on every run, so hits from
            // an earlier Worker call never remain in analyzeDiskCapacityResultList; per-drive
            // counters and flags are kept only in the records this store object reads and writes.
            daoAnalyzeDiskCapacityInfo = new ConfigurationFunction.Dao.AnalyzeDiskCapacityInfo();
            analyzeDiskCapacityResultList = new List<AnalyzeDiskResult>();
        }

        /// <summary>
        /// 異常検知結果XML出力処理
        /// </summary>
        private void OutputAnalyzeResult()
        {
            // Builds one XML document: a Header, then for each resource name the store lists, a
            // MountList with one Mount element per stored drive record. It reads only the store,
            // so it writes whatever the records hold after the checks in Worker have saved them
            // with Update.
            LogUtilCLP.Trace("OutputAnalyzeResult " + Resource.MethodStart);
            // The full enumeration is used only to decide whether anything is to be written; the
            // rows themselves are read again per resource below.
            List<AnalyzeDiskCapacityInfo> listAnalyzeDiskCapacityInfo = new List<AnalyzeDiskCapacityInfo>(daoAnalyzeDiskCapacityInfo.Enumerate());
            List<string> listResourceName = daoAnalyzeDiskCapacityInfo.GetResourceList();
            // A null resource list is treated as a store failure and is tested before the empty
            // case; in both cases the method returns before any file is opened.
            if (listResourceName == null)
            {
                LogUtilCLP.Warn(string.Format(Resource.FunctionError, "GetResourceList"));
                return;
            }
            else if (listAnalyzeDiskCapacityInfo.Count == 0)
            {
                LogUtilCLP.Trace(string.Format(Resource.SkipXMLOutput, diskAnalyzeOutputFile));
                return;
            }
            // Local time feeds the DateTime element and the offset, while UTC feeds TickTime, so
            // the Unix seconds do not depend on the machine's time zone.
            DateTime timeNow = System.DateTime.Now;
            DateTime timeNowUtc = System.DateTime.UtcNow;
            DateTime timeSpanStart = new DateTime(1970, 01, 01, 0, 0, 0);
            // The epoch value has no kind; subtracting it from UtcNow simply compares ticks, which
            // gives the time elapsed since the Unix epoch in UTC.
            TimeSpan timeTickTime = timeNowUtc - timeSpanStart;
            // The offset is taken for the current local instant, so any daylight saving in effect
            // now is included in the Timezone element.
            TimeSpan timeDifference = System.TimeZoneInfo.Local.GetUtcOffset(timeNow);
            string strTimeDifference = string.Empty;
            // The sign comes from the whole offset, and hours and minutes are written without it.
            // For example, an offset of 9 hours gives "+09:00", and -3.5 hours gives "-03:30".
            if(timeDifference >= TimeSpan.Zero)
            {
                strTimeDifference = "+";
            }
            else
            {
                strTimeDifference = "-";
            }
            strTimeDifference += timeDifference.ToString("hh\\:mm");

            //分析結果を出力するファイルを取得
            string fileName;
            // When the configured directory does not exist, output goes to a "data" folder under
            // the install path, created on demand; the configured path itself is never created
            // here.
            if (!Directory.Exists(outputPath))
            {
                string diskDataOutputFolder = Path.Combine(Common.GetInstallPath(), "data");
                if (!Directory.Exists(diskDataOutputFolder))
                {
                    Directory.CreateDirectory(diskDataOutputFolder);
                }
                fileName = Path.Combine(diskDataOutputFolder, diskAnalyzeOutputFile);
            }
            else
            {
                fileName = Path.Combine(outputPath, diskAnalyzeOutputFile);
            }

            // The file size and file count limits are read as text from the DISKCAPACITY block;
            // int.Parse throws on a missing or non-numeric value, which ends this method before
            // anything is written and is traced by the catch in Worker.
            XMLCommon xmlCommon = new XMLCommon(
                fileName, XMLMode.Write, int.Parse(ConfigurationFile.HaSrmConfig.GetOptionValue("DISKCAPACITY").GetValue("ANALYZE_FILE_SIZE")),
                int.Parse(ConfigurationFile.HaSrmConfig.GetOptionValue("DISKCAPACITY").GetValue("ANALYZE_FILE_NUM")),
                true, false);
            // Elements are opened and closed in pairs: root, Analyze, then Header. The calls below
            // rely on each SetEndElement closing the innermost open element, so adding or removing
            // one call shifts the whole structure.
            xmlCommon.SetStartElement("hasrm_diskcapacity_analyze_list");
            xmlCommon.SetStartElement("Analyze");

            //-------
            // ヘッダー部
            //-------
            xmlCommon.SetStartElement("Header");
            xmlCommon.SetElementString("Version", diskAnalyzeXMLVersion);
            xmlCommon.SetElementString("HostName", HostName);
            xmlCommon.SetElementString("OsName", OsName);
            // Casting to ulong drops the fraction, so 1,000,000,000.7 seconds since the epoch is
            // written as 1000000000.
            xmlCommon.SetElementString("TickTime", ((ulong)timeTickTime.TotalSeconds).ToString());   // 最後の収集が行われた時刻。Unix時間
            xmlCommon.SetElementString("DateTime", timeNow.ToString("yyyy/MM/dd HH:mm:ss"));
            xmlCommon.SetElementString("Timezone", strTimeDifference);                       // タイムゾーン。
            xmlCommon.SetEndElement();

            //-------
            // リソース情報
            //-------
            foreach (string resourceName in listResourceName)
            {
                // Every listed resource gets its element and a MountList even when its rows cannot
                // be read; in that case the MountList stays empty.
                xmlCommon.SetStartElement(resourceName);
                xmlCommon.SetStartElement("MountList");
                List<AnalyzeDiskCapacityInfo> listAnalyzeDiskCapacityInfoResource = daoAnalyzeDiskCapacityInfo.ReadByResourceName(resourceName);
                if (listAnalyzeDiskCapacityInfoResource != null)
                {
                    //-------
                    // 検知結果
                    //-------
                    foreach (AnalyzeDiskCapacityInfo analyzeDiskCapacityInfo in listAnalyzeDiskCapacityInfoResource)
                    {
                        // AnalyzeStatus is set true by CheckDiskCapacity for a valid sample and
                        // cleared for every row of a checked resource at the start of
                        // CheckDiskResource; rows with it set get real values, the others get the
                        // empty layout in the else branch.
                        if (analyzeDiskCapacityInfo.AnalyzeStatus)
                        {
                            //SrmCorePP SGLログと形式を合わせるため、単位変換を行っておく
                            ushort newErrorFlg = (ushort)analyzeDiskCapacityInfo.DiskCapacity.ErrorFlag;
                            // The ushort casts keep only the low 16 bits of each flag value; the
                            // byte sizes below are turned into whole KB, while the rate values are
                            // written unchanged.
                            ushort oldErrorFlg = (ushort)analyzeDiskCapacityInfo.DiskCapacity.OldErrorFlag;
                            // Integer division drops any remainder: if Common.Unit is 1024, 2,047
                            // bytes becomes 1.
                            ulong currentSize = analyzeDiskCapacityInfo.DiskCapacity.DiskCapacitySize.CurrentSize / Common.Unit;  //Byte->KB
                            ulong sizeMinSize = analyzeDiskCapacityInfo.DiskCapacity.DiskCapacitySize.MinSize / Common.Unit;  //Byte->KB
                            ulong sizeInitSize = analyzeDiskCapacityInfo.DiskCapacity.DiskCapacitySize.InitSize / Common.Unit;  //Byte->KB
                            ulong totalSize = analyzeDiskCapacityInfo.DiskCapacity.TotalSize / Common.Unit;  //Byte->KB

                            xmlCommon.SetStartElement("Mount");
                            xmlCommon.SetElementString("MountPoint", analyzeDiskCapacityInfo.DriveLetter);
                            xmlCommon.SetElementString("ErrorFlag", newErrorFlg.ToString());
                            xmlCommon.SetElementString("OldErrorFlag", oldErrorFlg.ToString());
                            xmlCommon.SetStartElement("DiskRate");
                            // The DiskRate children appear only when a rate notice or warning
                            // check is active for this drive, otherwise DiskRate is written empty.
                            // Inside, each time is blank when its own check is off, and
                            // UpdateCount is written as "0" when the notice check is off, since
                            // the counter is only maintained for that check.
                            if (analyzeDiskCapacityInfo.DiskCapacity.SgRateNoticeStatus || analyzeDiskCapacityInfo.DiskCapacity.SgRateWarningStatus)
                            {
                                if (analyzeDiskCapacityInfo.DiskCapacity.SgRateNoticeStatus)
                                {
                                    xmlCommon.SetElementString("NoticeErrorTime", analyzeDiskCapacityInfo.DiskCapacity.DiskCapacityRate.NoticeErrorTime);
                                }
                                else
                                {
                                    xmlCommon.SetElementString("NoticeErrorTime", string.Empty);
                                }

                                if (analyzeDiskCapacityInfo.DiskCapacity.SgRateWarningStatus)
                                {
                                    xmlCommon.SetElementString("WarningErrorTime", analyzeDiskCapacityInfo.DiskCapacity.DiskCapacityRate.WarningErrorTime);
                                }
                                else
                                {
                                    xmlCommon.SetElementString("WarningErrorTime", string.Empty);
                                }

                                xmlCommon.SetElementString("CurrentSize", analyzeDiskCapacityInfo.DiskCapacity.DiskCapacityRate.CurrentRate.ToString());
                                xmlCommon.SetElementString("InitSize", analyzeDiskCapacityInfo.DiskCapacity.DiskCapacityRate.InitRate.ToString());
                                xmlCommon.SetElementString("MaxSize", analyzeDiskCapacityInfo.DiskCapacity.DiskCapacityRate.MaxRate.ToString());
                                if (analyzeDiskCapacityInfo.DiskCapacity.SgRateNoticeStatus)
                                {
                                    xmlCommon.SetElementString("UpdateCount", analyzeDiskCapacityInfo.DiskCapacity.DiskCapacityRate.UpdateRateCount.ToString());
                                }
                                else
                                {
                                    xmlCommon.SetElementString("UpdateCount", "0");
                                }
                            }
                            xmlCommon.SetEndElement();

                            xmlCommon.SetStartElement("DiskSize");
                            // Same layout as DiskRate, but the values are KB and MinSize, the
                            // lowest free space seen, takes the place of MaxSize; CurrentSize here
                            // means free space, not used space.
                            if (analyzeDiskCapacityInfo.DiskCapacity.SgSizeNoticeStatus || analyzeDiskCapacityInfo.DiskCapacity.SgSizeWarningStatus)
                            {
                                if (analyzeDiskCapacityInfo.DiskCapacity.SgSizeNoticeStatus)
                                {
                                    xmlCommon.SetElementString("NoticeErrorTime", analyzeDiskCapacityInfo.DiskCapacity.DiskCapacitySize.NoticeErrorTime);
                               }
                                else
                                {
                                    xmlCommon.SetElementString("NoticeErrorTime", string.Empty);
                                }

                                if (analyzeDiskCapacityInfo.DiskCapacity.SgSizeWarningStatus)
                                {
                                    xmlCommon.SetElementString("WarningErrorTime", analyzeDiskCapacityInfo.DiskCapacity.DiskCapacitySize.WarningErrorTime);
                               }
                                else
                                {
                                    xmlCommon.SetElementString("WarningErrorTime", string.Empty);
                                }

                                xmlCommon.SetElementString("CurrentSize", currentSize.ToString());
                                xmlCommon.SetElementString("InitSize", sizeInitSize.ToString());
                                xmlCommon.SetElementString("MinSize", sizeMinSize.ToString());
                                if (analyzeDiskCapacityInfo.DiskCapacity.SgSizeNoticeStatus)
                                {
                                    xmlCommon.SetElementString("UpdateCount", analyzeDiskCapacityInfo.DiskCapacity.DiskCapacitySize.UpdateSizeCount.ToString());
                                }
                                else
                                {
                                    xmlCommon.SetElementString("UpdateCount", "0");
                                }
                            }
                            xmlCommon.SetEndElement();

                            // TotalSize is in KB like the DiskSize values; DeviceName is written
                            // empty in both branches.
                            xmlCommon.SetElementString("TotalSize", totalSize.ToString());
                            xmlCommon.SetElementString("DeviceName", string.Empty);
                            xmlCommon.SetEndElement();
                        }
                        else
                        {
                            // Drives without a valid analysis keep the same element layout with
                            // every value empty, so a reader sees the same children whichever
                            // branch ran; the DiskRate and DiskSize children still depend on which
                            // checks are active.
                            xmlCommon.SetStartElement("Mount");
                            xmlCommon.SetElementString("MountPoint", analyzeDiskCapacityInfo.DriveLetter);
                            xmlCommon.SetElementString("ErrorFlag", string.Empty);
                            xmlCommon.SetElementString("OldErrorFlag", string.Empty);
                            xmlCommon.SetStartElement("DiskRate");
                            if (analyzeDiskCapacityInfo.DiskCapacity.SgRateNoticeStatus || analyzeDiskCapacityInfo.DiskCapacity.SgRateWarningStatus)
                            {
                                xmlCommon.SetElementString("NoticeErrorTime", string.Empty);
                                xmlCommon.SetElementString("WarningErrorTime", string.Empty);
                                xmlCommon.SetElementString("CurrentSize", string.Empty);
                                xmlCommon.SetElementString("InitSize", string.Empty);
                                xmlCommon.SetElementString("MaxSize", string.Empty);
                                xmlCommon.SetElementString("UpdateCount", string.Empty);
                            }
                            xmlCommon.SetEndElement();

                            xmlCommon.SetStartElement("DiskSize");
                            if (analyzeDiskCapacityInfo.DiskCapacity.SgSizeNoticeStatus || analyzeDiskCapacityInfo.DiskCapacity.SgSizeWarningStatus)
                            {
                                xmlCommon.SetElementString("NoticeErrorTime", string.Empty);
                                xmlCommon.SetElementString("WarningErrorTime", string.Empty);
                                xmlCommon.SetElementString("CurrentSize", string.Empty);
                                xmlCommon.SetElementString("InitSize", string.Empty);
                                xmlCommon.SetElementString("MinSize", string.Empty);
                                xmlCommon.SetElementString("UpdateCount", string.Empty);
                            }
                            xmlCommon.SetEndElement();

                            xmlCommon.SetElementString("TotalSize", string.Empty);
                            xmlCommon.SetElementString("DeviceName", string.Empty);
                            xmlCommon.SetEndElement();
                        }
                    }
                }
                // This closes MountList and the resource element that were opened for this
                // resource, also when its rows cannot be read.
                xmlCommon.SetEndElement();
                xmlCommon.SetEndElement();
            }
            // Closes the Analyze element; the root element name is then passed to Close to finish
            // the document.
            xmlCommon.SetEndElement();
            xmlCommon.Close("hasrm_diskcapacity_analyze_list");

            LogUtilCLP.Trace("OutputAnalyzeResult " + Resource.MethodEnd);
        }

        /// <summary>
        /// ディスク容量監視リソースを登録する
        /// </summary>
        /// <param name="haSrmAnalyze">SIGMASYSTEM設定ファイルからもってきたリソース情報</param>
        private void CheckDiskResource(HaSrmAnalyze haSrmAnalyze)
        {
            // Runs the checks for one resource in three steps: log its mount point parameters,
            // reset every stored row of the resource, then match each collected DiskMonCapacity
            // sample to a configured mount point and analyze it. The reset must come before
            // matching, so that a drive with no valid sample in this run ends up marked as not
            // analyzed and its error bits are rebuilt from scratch.
            LogUtilCLP.Trace("CheckDiskCapacity " + Resource.MethodStart);
            // sgMountList is kept in a field because the matching loop below reuses it; it is
            // replaced for each resource this method handles.
            sgMountList = haSrmAnalyze.GetValue("DISKCAPACITY").GetMountpoint();
            foreach (OptionValues sgMount in sgMountList)
            {
                // ディスク容量監視機能で使用されるパラメータ
                LogUtilCLP.Trace(string.Format(Resource.DisplaySgParam, "<MOUNT_POINT>", sgMount.GetValue("MOUNT_POINT")));
                // The RATE and SIZE CHECK values only gate the extra logging here;
                // CheckDiskCapacity reads and parses the same parameters again for each sample.
                string sgRateCheck = sgMount.GetParameter("RATE", "CHECK");
                string sgSizeCheck = sgMount.GetParameter("SIZE", "CHECK");
                LogUtilCLP.Trace(string.Format(Resource.DisplaySgParam, "<RATE><CHECK>", sgRateCheck));
                if (sgRateCheck.Equals("ENABLE"))
                {
                    LogUtilCLP.Trace(string.Format(Resource.DisplaySgParam, "<RATE><NOTICE_CHECK>", sgMount.GetParameter("RATE", "NOTICE_CHECK")));
                    LogUtilCLP.Trace(string.Format(Resource.DisplaySgParam, "<RATE><NOTICE_CHECK_COUNT>", sgMount.GetParameter("RATE", "NOTICE_CHECK_COUNT")));
                    LogUtilCLP.Trace(string.Format(Resource.DisplaySgParam, "<RATE><WARNING_CHECK>", sgMount.GetParameter("RATE", "WARNING_CHECK")));
                }
                LogUtilCLP.Trace(string.Format(Resource.DisplaySgParam, "<SIZE><CHECK>", sgSizeCheck));
                if (sgSizeCheck.Equals("ENABLE"))
                {
                    LogUtilCLP.Trace(string.Format(Resource.DisplaySgParam, "<SIZE><NOTICE_CHECK>", sgMount.GetParameter("SIZE", "NOTICE_CHECK")));
                    LogUtilCLP.Trace(string.Format(Resource.DisplaySgParam, "<SIZE><NOTICE_CHECK_COUNT>", sgMount.GetParameter("SIZE", "NOTICE_CHECK_COUNT")));
                    LogUtilCLP.Trace(string.Format(Resource.DisplaySgParam, "<SIZE><WARNING_CHECK>", sgMount.GetParameter("SIZE", "WARNING_CHECK")));
                }
            }

            string resourceName = haSrmAnalyze.GetResourceName();

            // ResourceNameからByResourceNameで全量をもらう
            List<AnalyzeDiskCapacityInfo> listAnalyzeDiskCapacityInfo = daoAnalyzeDiskCapacityInfo.ReadByResourceName(resourceName);
            // If the stored rows cannot be read, the resource is skipped entirely, including its
            // collected samples, so none of its drives are updated in this run.
            if (listAnalyzeDiskCapacityInfo == null)
            {
                LogUtilCLP.Warn(string.Format(Resource.FunctionError, "ReadByResourceName"));
                return;
            }
            foreach (AnalyzeDiskCapacityInfo analyzeDiskCapacityInfo in listAnalyzeDiskCapacityInfo)
            {
                // ドライブレターの異常検出フラグをクリアして更新する
                analyzeDiskCapacityInfo.DiskCapacity.OldErrorFlag = analyzeDiskCapacityInfo.DiskCapacity.ErrorFlag;
                // Moving last run's ErrorFlag into OldErrorFlag is what lets CheckDiskCapacity
                // keep the first detection time: a time is only written when the bit was not set
                // in the previous run. For example, RATE_NOTICE set last run and raised again now
                // keeps the earlier NoticeErrorTime.
                analyzeDiskCapacityInfo.DiskCapacity.ErrorFlag = 0;
                analyzeDiskCapacityInfo.AnalyzeStatus = false;
                // Clearing these two flags lets the configured-size-above-disk warnings in
                // CheckDiskCapacity be written again, at most once per drive in each run.
                analyzeDiskCapacityInfo.DiskCapacity.SgNoticeDiskSizeError = false;
                analyzeDiskCapacityInfo.DiskCapacity.SgWarningDiskSizeError = false;
                daoAnalyzeDiskCapacityInfo.Update(analyzeDiskCapacityInfo);
            }

            // ディスク監視リソースをすべて走査する
            foreach (List<MidBase.Core.ITable> tableList in CollectInfoList.GetCollectInfos("DiskMonCapacity", diskCollectList))
            {
                // Every collected table is scanned; if one drive has several samples,
                // CheckDiskCapacity runs once per sample in collection order, so its consecutive
                // counters can advance more than once in a single run.
                foreach (MidBase.Core.ITable table in tableList)
                {
                    // The cast requires every table returned for "DiskMonCapacity" to be a
                    // DiskMonCapacity; any other type throws InvalidCastException.
                    DiskMonCapacity diskMonCapa = (DiskMonCapacity)table;
                    // 収集したドライブレターがDB内に存在するか
                    if (string.IsNullOrEmpty(diskMonCapa.DriveLetter) 
                        || !ConfigurationFile.IsContainDrive(diskMonCapa.DriveLetter, resourceName))
                    {
                        // Samples with no drive letter, or with a drive the configuration does not
                        // assign to this resource, are ignored and create no record.
                        continue;
                    }
                    // A missing record is created with only its drive letter, resource name and
                    // AnalyzeStatus set; every other value starts as the AnalyzeDiskCapacityInfo
                    // constructor leaves it.
                    AnalyzeDiskCapacityInfo analyzeDiskCapacityInfo = daoAnalyzeDiskCapacityInfo.Read(diskMonCapa.DriveLetter, resourceName);
                    if (analyzeDiskCapacityInfo == null)
                    {
                        // DBになければ追加
                        analyzeDiskCapacityInfo = new AnalyzeDiskCapacityInfo();
                        analyzeDiskCapacityInfo.DriveLetter = diskMonCapa.DriveLetter;
                        analyzeDiskCapacityInfo.AnalyzeStatus = false;
                        analyzeDiskCapacityInfo.ResourceName = resourceName;
                        daoAnalyzeDiskCapacityInfo.Create(analyzeDiskCapacityInfo);
                    }

                    //　リソースで設定しているドライブレターと監視対象のドライブレター情報をもらってくる
                    char captureDriveLetter = diskMonCapa.DriveLetter.ToUpper()[0];
                    // Matching compares only the first character, upper-cased on both sides: a
                    // collected "d:\" matches a configured "D:". Because of the break only the
                    // first matching mount point is used, and a drive with no match is not
                    // analyzed, although its record may have been created above.
                    foreach (OptionValues sgMount in sgMountList)
                    {
                        string driveLetter = sgMount.GetValue("MOUNT_POINT");
                        // Mount points without a MOUNT_POINT value are skipped, which also keeps
                        // the indexing below from reaching into an empty string.
                        if (string.IsNullOrEmpty(driveLetter))
                        {
                            continue;
                        }
                        char configDriveLetter = driveLetter.ToUpper()[0];

                        if (captureDriveLetter.Equals(configDriveLetter))
                        {
                            // Update follows the check so the store receives the new counters and
                            // flags; any hit has already been added to the in-memory result list
                            // by then.
                            CheckDiskCapacity(analyzeDiskCapacityInfo, diskMonCapa, sgMount);
                            daoAnalyzeDiskCapacityInfo.Update(analyzeDiskCapacityInfo);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// ディスク容量監視の監視を行う
        /// </summary>
        /// <param name="analyzeDiskCapacityInfo">DBから得られたディスク容量監視情報</param>
        /// <param name="diskMonCapa">収集データベースから得られたディスク容量情報</param>
        /// <param name="sgMount">SIGMASYSTEM設定ファイル情報</param>
        private void CheckDiskCapacity(AnalyzeDiskCapacityInfo analyzeDiskCapacityInfo, DiskMonCapacity diskMonCapa, OptionValues sgMount)
        {
            // Updates one drive record from one sample. It first decides whether the stored
            // history still applies, then refreshes which checks are active from the mount point's
            // settings, stops if the sample is invalid, and otherwise updates rate and size
            // history and compares it with the thresholds. Each ErrorFlag bit is set at most once
            // per run, and each setting also adds the drive to the result list.
            if (!diskMonCapa.Status)
            {
                // DiskInvalidCount counts consecutive invalid samples; any valid sample resets it
                // to 0 in the else branch.
                analyzeDiskCapacityInfo.DiskCapacity.DiskInvalidCount++;
            }
            else
            {
                analyzeDiskCapacityInfo.DiskCapacity.DiskInvalidCount = 0;
            }

            // The history is wiped when more than MONITORING_INVALID_COUNT consecutive samples
            // were invalid, that is from the 21st, and again on each further invalid sample, or
            // when a valid sample reports a different total size or drive format. Counters, times,
            // init, min and max values and all flags are cleared, and the sample's size and format
            // become the new baseline.
            if (analyzeDiskCapacityInfo.DiskCapacity.DiskInvalidCount > MONITORING_INVALID_COUNT ||
                (diskMonCapa.Status &&
                (analyzeDiskCapacityInfo.DiskCapacity.TotalSize != diskMonCapa.TotalSize || !analyzeDiskCapacityInfo.DiskCapacity.DriveFormat.Equals(diskMonCapa.DriveFormat))))
            {
                // 監視対象外だった場合、ディスク使用量(絶対値)情報をクリアする
                analyzeDiskCapacityInfo.AnalyzeStatus = false;
                analyzeDiskCapacityInfo.DiskCapacity.ErrorFlag = 0;
                analyzeDiskCapacityInfo.DiskCapacity.OldErrorFlag = 0;
                analyzeDiskCapacityInfo.DiskCapacity.TotalSize = diskMonCapa.TotalSize;
                analyzeDiskCapacityInfo.DiskCapacity.DriveFormat = diskMonCapa.DriveFormat;
                analyzeDiskCapacityInfo.DiskCapacity.SgRateWarningStatus = false;
                analyzeDiskCapacityInfo.DiskCapacity.SgRateNoticeStatus = false;
                analyzeDiskCapacityInfo.DiskCapacity.SgSizeWarningStatus = false;
                analyzeDiskCapacityInfo.DiskCapacity.SgSizeNoticeStatus = false;
                analyzeDiskCapacityInfo.DiskCapacity.SgNoticeDiskSizeError = false;
                analyzeDiskCapacityInfo.DiskCapacity.SgWarningDiskSizeError = false;

                analyzeDiskCapacityInfo.DiskCapacity.DiskCapacityRate.NoticeErrorTime = string.Empty;
                analyzeDiskCapacityInfo.DiskCapacity.DiskCapacityRate.WarningErrorTime = string.Empty;
                analyzeDiskCapacityInfo.DiskCapacity.DiskCapacityRate.InitRate = 0;
                analyzeDiskCapacityInfo.DiskCapacity.DiskCapacityRate.CurrentRate = 0;
                analyzeDiskCapacityInfo.DiskCapacity.DiskCapacityRate.MaxRate = 0;
                analyzeDiskCapacityInfo.DiskCapacity.DiskCapacityRate.UpdateRateCount = 0;

                analyzeDiskCapacityInfo.DiskCapacity.DiskCapacitySize.NoticeErrorTime = string.Empty;
                analyzeDiskCapacityInfo.DiskCapacity.DiskCapacitySize.WarningErrorTime = string.Empty;
                analyzeDiskCapacityInfo.DiskCapacity.DiskCapacitySize.InitSize = 0;
                analyzeDiskCapacityInfo.DiskCapacity.DiskCapacitySize.CurrentSize = 0;
                analyzeDiskCapacityInfo.DiskCapacity.DiskCapacitySize.MinSize = 0;
                analyzeDiskCapacityInfo.DiskCapacity.DiskCapacitySize.UpdateSizeCount = 0;
            }

            // ディスク使用量監視の監視設定値取得
            string sgRateCheck = sgMount.GetParameter("RATE", "CHECK");
            // Thresholds are parsed on every sample. With CHECK other than "ENABLE" they stay 0
            // and both rate status flags become false; when enabled, double.Parse and uint.Parse
            // throw on non-numeric text.
            double sgRateNotice = 0.0;
            double sgRateWarning = 0.0;
            uint sgRateCount = 0;
            if (sgRateCheck.Equals("ENABLE"))
            {
                sgRateNotice = double.Parse(sgMount.GetParameter("RATE", "NOTICE_CHECK"));
                sgRateWarning = double.Parse(sgMount.GetParameter("RATE", "WARNING_CHECK"));
                sgRateCount = uint.Parse(sgMount.GetParameter("RATE", "NOTICE_CHECK_COUNT"));
            }

            // The notice check needs both a threshold and a count: a NOTICE_CHECK of 80 with a
            // NOTICE_CHECK_COUNT of 0 leaves it off. The warning check needs only its threshold.
            if ((sgRateNotice != 0.0) && (sgRateCount != 0))
            {
                analyzeDiskCapacityInfo.DiskCapacity.SgRateNoticeStatus = true;
            }
            else
            {
                analyzeDiskCapacityInfo.DiskCapacity.SgRateNoticeStatus = false;
            }
            if (sgRateWarning != 0.0)
            {
                analyzeDiskCapacityInfo.DiskCapacity.SgRateWarningStatus = true;
            }
            else
            {
                analyzeDiskCapacityInfo.DiskCapacity.SgRateWarningStatus = false;
            }

            // ディスク使用量(絶対値)の監視設定値取得（単位はMB）
            string sgSizeCheck = sgMount.GetParameter("SIZE", "CHECK");
            ulong sgSizeNotice = 0;
            ulong sgSizeWarning = 0;
            uint sgSizeCount = 0;
            if (sgSizeCheck.Equals("ENABLE"))
            {
                // Sizes are configured in MB and turned into bytes by multiplying by Common.Unit
                // twice; if Common.Unit is 1024, a setting of 500 becomes 524,288,000 bytes.
                sgSizeNotice = ulong.Parse(sgMount.GetParameter("SIZE", "NOTICE_CHECK")) * Common.Unit * Common.Unit;
                sgSizeWarning = ulong.Parse(sgMount.GetParameter("SIZE", "WARNING_CHECK")) * Common.Unit * Common.Unit;
                sgSizeCount = uint.Parse(sgMount.GetParameter("SIZE", "NOTICE_CHECK_COUNT"));
            }
            // Same activation rule as for the rate: the size notice needs a nonzero size and
            // count, the size warning only a nonzero size.
            if ((sgSizeNotice != 0) && (sgSizeCount != 0))
            {
                analyzeDiskCapacityInfo.DiskCapacity.SgSizeNoticeStatus = true;
            }
            else
            {
                analyzeDiskCapacityInfo.DiskCapacity.SgSizeNoticeStatus = false;
            }
            if (sgSizeWarning != 0)
            {
                analyzeDiskCapacityInfo.DiskCapacity.SgSizeWarningStatus = true;
            }
            else
            {
                analyzeDiskCapacityInfo.DiskCapacity.SgSizeWarningStatus = false;
            }

            // ドライブレターの状態が不正だった場合は、処理を終了する
            if (!diskMonCapa.Status)
            {
                // An invalid sample stops here after the status flags are refreshed, so
                // AnalyzeStatus stays as CheckDiskResource cleared it and no threshold counter
                // advances for this sample.
                return;
            }

            // From here on the sample counts as analyzed, which makes OutputAnalyzeResult write
            // real values for this drive.
            analyzeDiskCapacityInfo.AnalyzeStatus = true;

            string sgMountValue = sgMount.GetValue("MOUNT_POINT");
            // ディスク使用量判定(絶対値)の監視設定値がindex範囲外のもの以外を設定範囲チェック
            if (sgSizeCheck.Equals("ENABLE"))
            {
                //  SIGMASYSTEM設定値の容量上限値が全体のディスク容量を上回っていたときにエラー
                //  1回のみ出力を行う
                if ((!analyzeDiskCapacityInfo.DiskCapacity.SgNoticeDiskSizeError)
                    && (diskMonCapa.TotalSize < sgSizeNotice))
                {
                    // This warns when the notice size is larger than the whole disk, in which case
                    // free space is always at or below the threshold; the flag limits it to one
                    // warning per drive in each run.
                    analyzeDiskCapacityInfo.DiskCapacity.SgNoticeDiskSizeError = true;
                    // driveSize is in whole MB, truncated, to match the configured unit; checkSize
                    // is the configured MB value parsed again for the message.
                    ulong driveSize = diskMonCapa.TotalSize / Common.Unit / Common.Unit;
                    long checkSize = long.Parse(sgMount.GetParameter("SIZE", "NOTICE_CHECK"));
                    LogUtilCLP.Warn(string.Format(Resource.NoticeCheckIsOverThanTotalDiskSize, sgMountValue, checkSize.ToString(), driveSize));
                    LogUtilCLP.EventLog(0x80004F7F, true, new string[] { sgMountValue, checkSize.ToString(), driveSize.ToString() });
                }
                //  SIGMASYSTEM設定値の容量下限値が全体のディスク容量を上回っていたときにエラー
                //  1回のみ出力を行う
                if ((!analyzeDiskCapacityInfo.DiskCapacity.SgWarningDiskSizeError)
                    && (diskMonCapa.TotalSize < sgSizeWarning))
                {
                    // Same once-per-run warning, for a warning size larger than the whole disk.
                    analyzeDiskCapacityInfo.DiskCapacity.SgWarningDiskSizeError = true;
                    ulong driveSize = diskMonCapa.TotalSize / Common.Unit / Common.Unit;
                    long checkSize = long.Parse(sgMount.GetParameter("SIZE", "WARNING_CHECK"));
                    LogUtilCLP.Warn(string.Format(Resource.WarningCheckIsOverThanTotalDiskSize, sgMountValue, checkSize.ToString(), driveSize));
                    LogUtilCLP.EventLog(0x80004F80, true, new string[] { sgMountValue, checkSize.ToString(), driveSize.ToString() });
                }
            }

            // ディスク使用量判定(割合)の監視設定値の確認(初期値であるパラメータ1及び2が消されていない場合の確認も行う)
            if ((sgRateNotice != 0.0) && (sgRateCount != 0) || sgRateWarning != 0.0)
            {
                // CurrentRate is the used percentage: with TotalSize 200 and TotalFreeSpace 50 it
                // is (200 − 50) / 200 × 100 = 75. It is computed only when some rate check is
                // active, otherwise the stored rate values are left as they were.
                analyzeDiskCapacityInfo.DiskCapacity.DiskCapacityRate.CurrentRate = (((double)diskMonCapa.TotalSize - (double)diskMonCapa.TotalFreeSpace) / diskMonCapa.TotalSize) * 100;
                // MaxRate keeps the highest used percentage seen since the last reset.
                if (analyzeDiskCapacityInfo.DiskCapacity.DiskCapacityRate.CurrentRate > analyzeDiskCapacityInfo.DiskCapacity.DiskCapacityRate.MaxRate)
                {
                    analyzeDiskCapacityInfo.DiskCapacity.DiskCapacityRate.MaxRate = analyzeDiskCapacityInfo.DiskCapacity.DiskCapacityRate.CurrentRate;
                }
                // InitRate 0 means not yet set, so the first computed rate becomes the baseline; a
                // first sample of exactly 0% leaves it unset until a nonzero rate arrives.
                if (analyzeDiskCapacityInfo.DiskCapacity.DiskCapacityRate.InitRate == 0)
                {
                    analyzeDiskCapacityInfo.DiskCapacity.DiskCapacityRate.InitRate = analyzeDiskCapacityInfo.DiskCapacity.DiskCapacityRate.CurrentRate;
                }
            }
            if ((sgRateNotice != 0.0) && (sgRateCount != 0))
            {
                // UpdateRateCount counts consecutive samples at or above the notice rate and drops
                // to 0 on the first sample below it.
                if (analyzeDiskCapacityInfo.DiskCapacity.DiskCapacityRate.CurrentRate >= sgRateNotice)
                {
                    analyzeDiskCapacityInfo.DiskCapacity.DiskCapacityRate.UpdateRateCount = analyzeDiskCapacityInfo.DiskCapacity.DiskCapacityRate.UpdateRateCount + 1;
                }
                else
                {
                    analyzeDiskCapacityInfo.DiskCapacity.DiskCapacityRate.UpdateRateCount = 0;
                }
                // The notice needs a run longer than NOTICE_CHECK_COUNT: with a count of 3, the
                // fourth consecutive sample at or above the threshold sets RATE_NOTICE. The bit
                // test stops later samples in the same run from reporting again, and since
                // ErrorFlag is cleared per run, the notice is raised again in each later run while
                // the count stays above the limit.
                if ((analyzeDiskCapacityInfo.DiskCapacity.DiskCapacityRate.UpdateRateCount > sgRateCount)
                    && ((analyzeDiskCapacityInfo.DiskCapacity.ErrorFlag & (uint)DiskCapaErrorFlag.RATE_NOTICE) != (uint)DiskCapaErrorFlag.RATE_NOTICE))
                {
                    analyzeDiskCapacityInfo.DiskCapacity.ErrorFlag = analyzeDiskCapacityInfo.DiskCapacity.ErrorFlag | (uint)DiskCapaErrorFlag.RATE_NOTICE;
                    // NoticeErrorTime is written only when the previous run had no RATE_NOTICE, so
                    // a condition that continues across runs keeps its first detection time.
                    if ((analyzeDiskCapacityInfo.DiskCapacity.OldErrorFlag & (uint)DiskCapaErrorFlag.RATE_NOTICE) != (uint)DiskCapaErrorFlag.RATE_NOTICE)
                    {
                        analyzeDiskCapacityInfo.DiskCapacity.DiskCapacityRate.NoticeErrorTime = diskMonCapa.CollectTime;
                    }
                    LogUtilCLP.Trace(string.Format(Resource.AnomalyDetectionDiskCapacity, analyzeDiskCapacityInfo.DriveLetter, "NOTICE", "RATE"));
                    AddLeakDiskCapacity(analyzeDiskCapacityInfo);
                }
            }
            // The warning has no consecutive-count requirement: a single sample at or above
            // WARNING_CHECK sets RATE_WARNING, with the same first-time rule for WarningErrorTime.
            if ((sgRateWarning != 0.0) && (analyzeDiskCapacityInfo.DiskCapacity.DiskCapacityRate.CurrentRate >= sgRateWarning)
                && ((analyzeDiskCapacityInfo.DiskCapacity.ErrorFlag & (uint)DiskCapaErrorFlag.RATE_WARNING) != (uint)DiskCapaErrorFlag.RATE_WARNING))
            {
                analyzeDiskCapacityInfo.DiskCapacity.ErrorFlag = analyzeDiskCapacityInfo.DiskCapacity.ErrorFlag | (uint)DiskCapaErrorFlag.RATE_WARNING;
                if ((analyzeDiskCapacityInfo.DiskCapacity.OldErrorFlag & (uint)DiskCapaErrorFlag.RATE_WARNING) != (uint)DiskCapaErrorFlag.RATE_WARNING)
                {
                    analyzeDiskCapacityInfo.DiskCapacity.DiskCapacityRate.WarningErrorTime = diskMonCapa.CollectTime;
                }
                LogUtilCLP.Trace(string.Format(Resource.AnomalyDetectionDiskCapacity, analyzeDiskCapacityInfo.DriveLetter, "WARNING", "RATE"));
                AddLeakDiskCapacity(analyzeDiskCapacityInfo);
            }

            // ディスク使用量判定(絶対値)の監視設定値の確認(初期値であるパラメータ1及び2が消されていない場合の確認も行う)
            if ((sgSizeNotice != 0) && (sgSizeCount != 0) || sgSizeWarning != 0)
            {
                // CurrentSize holds free bytes, not used bytes, so the size checks fire when it
                // falls to or below a threshold, the reverse direction of the rate checks.
                analyzeDiskCapacityInfo.DiskCapacity.DiskCapacitySize.CurrentSize = diskMonCapa.TotalFreeSpace;

                // MinSize 0 means not yet set; after that it tracks the lowest free space seen
                // since the last reset.
                if (analyzeDiskCapacityInfo.DiskCapacity.DiskCapacitySize.MinSize == 0)
                {
                    analyzeDiskCapacityInfo.DiskCapacity.DiskCapacitySize.MinSize = analyzeDiskCapacityInfo.DiskCapacity.DiskCapacitySize.CurrentSize;
                }
                else if (analyzeDiskCapacityInfo.DiskCapacity.DiskCapacitySize.CurrentSize < analyzeDiskCapacityInfo.DiskCapacity.DiskCapacitySize.MinSize)
                {
                    analyzeDiskCapacityInfo.DiskCapacity.DiskCapacitySize.MinSize = analyzeDiskCapacityInfo.DiskCapacity.DiskCapacitySize.CurrentSize;
                }
                // InitSize records the first free-space value after a reset, under the same
                // zero-means-unset rule.
                if (analyzeDiskCapacityInfo.DiskCapacity.DiskCapacitySize.InitSize == 0)
                {
                    analyzeDiskCapacityInfo.DiskCapacity.DiskCapacitySize.InitSize = analyzeDiskCapacityInfo.DiskCapacity.DiskCapacitySize.CurrentSize;
                }
            }
            if ((sgSizeNotice != 0) && (sgSizeCount != 0))
            {
                // UpdateSizeCount counts consecutive samples whose free space is at or below the
                // notice size, and drops to 0 as soon as free space rises above it.
                if (analyzeDiskCapacityInfo.DiskCapacity.DiskCapacitySize.CurrentSize <= sgSizeNotice)
                {
                    analyzeDiskCapacityInfo.DiskCapacity.DiskCapacitySize.UpdateSizeCount = analyzeDiskCapacityInfo.DiskCapacity.DiskCapacitySize.UpdateSizeCount + 1;
                }
                else
                {
                    analyzeDiskCapacityInfo.DiskCapacity.DiskCapacitySize.UpdateSizeCount = 0;
                }
                // Same more-than-count rule as the rate notice: with NOTICE_CHECK_COUNT 2 and a
                // 500 MB threshold, the third consecutive sample with 500 MB or less free raises
                // SIZE_NOTICE.
                if ((analyzeDiskCapacityInfo.DiskCapacity.DiskCapacitySize.UpdateSizeCount > sgSizeCount)
                    && ((analyzeDiskCapacityInfo.DiskCapacity.ErrorFlag & (uint)DiskCapaErrorFlag.SIZE_NOTICE) != (uint)DiskCapaErrorFlag.SIZE_NOTICE))
                {
                    analyzeDiskCapacityInfo.DiskCapacity.ErrorFlag = analyzeDiskCapacityInfo.DiskCapacity.ErrorFlag | (uint)DiskCapaErrorFlag.SIZE_NOTICE;
                    if ((analyzeDiskCapacityInfo.DiskCapacity.OldErrorFlag & (uint)DiskCapaErrorFlag.SIZE_NOTICE) != (uint)DiskCapaErrorFlag.SIZE_NOTICE)
                    {
                        analyzeDiskCapacityInfo.DiskCapacity.DiskCapacitySize.NoticeErrorTime = diskMonCapa.CollectTime;
                    }
                    LogUtilCLP.Trace(string.Format(Resource.AnomalyDetectionDiskCapacity, analyzeDiskCapacityInfo.DriveLetter, "NOTICE", "SIZE"));
                    AddLeakDiskCapacity(analyzeDiskCapacityInfo);
                }
            }
            // A single sample at or below WARNING_CHECK is enough for SIZE_WARNING;
            // WarningErrorTime again keeps the first detection across runs.
            if ((sgSizeWarning != 0) && (analyzeDiskCapacityInfo.DiskCapacity.DiskCapacitySize.CurrentSize <= sgSizeWarning)
                && ((analyzeDiskCapacityInfo.DiskCapacity.ErrorFlag & (uint)DiskCapaErrorFlag.SIZE_WARNING) != (uint)DiskCapaErrorFlag.SIZE_WARNING))
            {
                analyzeDiskCapacityInfo.DiskCapacity.ErrorFlag = analyzeDiskCapacityInfo.DiskCapacity.ErrorFlag | (uint)DiskCapaErrorFlag.SIZE_WARNING;
                if ((analyzeDiskCapacityInfo.DiskCapacity.OldErrorFlag & (uint)DiskCapaErrorFlag.SIZE_WARNING) != (uint)DiskCapaErrorFlag.SIZE_WARNING)
                {
                    analyzeDiskCapacityInfo.DiskCapacity.DiskCapacitySize.WarningErrorTime = diskMonCapa.CollectTime;
                }
                LogUtilCLP.Trace(string.Format(Resource.AnomalyDetectionDiskCapacity, analyzeDiskCapacityInfo.DriveLetter, "WARNING", "SIZE"));
                AddLeakDiskCapacity(analyzeDiskCapacityInfo);
            }

        }

        /// <summary>
        /// ディスク容量監視利用異常結果を追加する
        /// </summary>
        /// <param name="analyzeDiskCapacityInfo">ディスク容量監視情報</param>
        private void AddLeakDiskCapacity(AnalyzeDiskCapacityInfo analyzeDiskCapacityInfo)
        {
            // analyzeDiskCapacityResultListにすでにあるか確認
            if (analyzeDiskCapacityResultList.FindIndex(delegate(AnalyzeDiskResult analyzeDiskResult) { return analyzeDiskResult.DriveLetter.Equals(analyzeDiskCapacityInfo.DriveLetter) && analyzeDiskResult.ResourceName.Equals(analyzeDiskCapacityInfo.ResourceName); }) == -1)
            {
                // The lookup above matches drive letter and resource name with case-sensitive
                // Equals, so a drive raised by several checks in one run is added once, while the
                // same letter under two resources is added twice.
                AnalyzeDiskResult analyzeDiskResult = new AnalyzeDiskResult(analyzeDiskCapacityInfo.DriveLetter, analyzeDiskCapacityInfo.ResourceName);
                LogUtilCLP.Trace(string.Format(Resource.AddedLeakDisk, analyzeDiskCapacityInfo.DriveLetter));
                analyzeDiskCapacityResultList.Add(analyzeDiskResult);
            }
        }
    }
}
