/*
 * Turns the results of one analysis pass into actions for one monitored resource. Worker first
 * calls ActionInit to load that resource's action settings into the sg fields. It then handles
 * system CPU, memory and swap limits, the per-process checks, disk fragmentation and disk capacity
 * in that order. For each error that is set now but was not set on the previous pass, it starts an
 * event-log thread, and when the category's PRACTICE setting is "ENABLE" it also starts kill
 * and/or script threads. Per-pass fields (scriptExecFlg, finPracticeProcess and a per-process kill
 * flag) stop one pass from repeating a script, a same-name report or a kill.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Caltetix.HA.MidBase.Util;
using Caltetix.HA.MidBase.Provider;
using Caltetix.HA.SystemResourceMonitor.CommonFunction;
using Caltetix.HA.SystemResourceMonitor.ConfigurationFunction.Dao;
using Caltetix.HA.SystemResourceMonitor.ConfigurationFileFunction;
using Caltetix.HA.SystemResourceMonitor.ConfigurationFunction;

namespace Caltetix.HA.SystemResourceMonitor.OperationFunction {

    /// <summary>
    /// ActionFunction for work of Action.
    /// </summary>
    public class Action : OperationBase, IAction {
	    /// <summary>
	    /// Process results for this pass. The constructor sorts this list in place, so the caller's
	    /// list is reordered, and Worker walks it in that order.
	    /// </summary>
	    private List<AnalyzeResult> analyzeResult = null;
	    /// <summary>
	    /// When true, Worker also reads and acts on the stored system-wide CPU, memory and swap
	    /// state before it handles processes.
	    /// </summary>
	    private bool analyzeSystemResult = false;

	    /// <summary>
	    /// Disk results for the fragmentation step; ActionDiskResource uses only each entry's drive
	    /// letter to read stored fragment state.
	    /// </summary>
	    private List<AnalyzeDiskResult> analyzeDiskResultList = null;
	    /// <summary>
	    /// Disk results for the capacity step; entries whose ResourceName differs from
	    /// analyzeConfig's resource name are skipped.
	    /// </summary>
	    private List<AnalyzeDiskResult> analyzeDiskCapacityResultList = null;

	    /// <summary>
	    /// Analyze configuration for this resource; it supplies the resource name, the action
	    /// settings read in ActionInit and the per-mount-point disk thresholds.
	    /// </summary>
	    private HaSrmAnalyze analyzeConfig;

	    /// <summary>
	    /// These readers are created anew in Worker and in the disk methods on each pass, not in
	    /// the constructor.
	    /// </summary>
	    private ConfigurationFunction.Dao.AnalyzeProcessInfo daoAnalyzeProcessInfo = null;
		private ConfigurationFunction.Dao.AnalyzeSystemInfo daoAnalyzeSystemInfo = null;
		private ConfigurationFunction.Dao.AnalyzeDiskCapacityInfo daoAnalyzeDiskCapacityInfo = null;

		/// <summary>
		/// Reset to false at the start of the system-limit step and set just before a system-limit
		/// script starts, so CPU, memory and swap share at most one script per pass.
		/// </summary>
		private bool scriptExecFlg;
		//メモリリークの設定値
		private string sgMemoryLeakPractice;
        /// <summary>
        /// Each sg string is filled by ActionInit on every pass. The code treats null as "not set",
        /// and a PRACTICE value enables actions only when it equals "ENABLE" exactly.
        /// </summary>
        private string sgMemoryLeakEventlogReport;
        private string sgMemoryLeakProcessKill;
        private string sgMemoryLeakScriptExec;
	    //ファイルリークの設定値
        private string sgFileLeakPractice;
        private string sgFileLeakEventlogReport;
        private string sgFileLeakProcessKill;
        private string sgFileLeakScriptExec;
	    //スレッドリークの設定値
        private string sgThreadLeakPractice;
        private string sgThreadLeakEventlogReport;
        private string sgThreadLeakProcessKill;
        private string sgThreadLeakScriptExec;
		//CPU負荷の設定値
        private string sgCPULoadPractice;
        private string sgCPULoadEventlogReport;
        private string sgCPULoadProcessKill;
        private string sgCPULoadScriptExec;
		//システムリソースの制限値超えの設定値
        private string sgSystemLimitPractice;
        private string sgSystemLimitEventlogReport;
        private string sgSystemLimitScriptExec;
		//システム負荷の制限値超えの設定値
        private string sgSystemCPUCheckRate;
        private string sgSystemSwapCheckRate;
        private string sgSystemMemoryCheckRate;
		//同名のプロセス数の設定値
        private string sgSameNameProcPractice;
        private string sgSameNameProcEventlogReport;
        private string sgSameNameProcScriptExec;
        /// <summary>
        /// Names (full name plus argument) already handled for the same-name-count check in this
        /// pass; it is recreated empty at the start of the process step.
        /// </summary>
        private List<string> finPracticeProcess = null;
		//ディスクリソース断片局の設定値
        private string sgDiskFragmentPractice;
        private string sgDiskFragmentEventlogReport;
        private string sgDiskFragmentScriptexec;
		//ディスクリソース消費の設定値
        private string sgDiskCapacityPractice;
        private string sgDiskCapacityEventlogReport;
        private string sgDiskCapacityScriptexec;
        /// <summary>
        /// Mount-point option entries from the DISKCAPACITY section, which are searched for the
        /// thresholds that match each drive.
        /// </summary>
        private List<OptionValues> sgDiskInfoList;
	   
		/// <summary>
		/// Constructor for Action.
		/// </summary>
		/// <param name="result">
		/// the result of the analytic process
		/// </param>
		/// <param name="systemResult">
		/// the result of the analytic process for system limit
		/// </param>
		public Action(List<AnalyzeResult> result, bool systemResult, List<AnalyzeDiskResult> diskResultList, List<AnalyzeDiskResult> diskCapacityResultList, HaSrmAnalyze haSrmAnalyzeConfig) {
			//ロギング不要
			analyzeResult = result;
			analyzeSystemResult = systemResult;
        	// List.Sort runs in place and uses AnalyzeResult's own comparison, so process actions
        	// run in that order. A null result list throws here, before any field after it is
        	// assigned.
        	analyzeResult.Sort();
            analyzeDiskResultList = diskResultList;
            analyzeDiskCapacityResultList = diskCapacityResultList;
            analyzeConfig = haSrmAnalyzeConfig;
		}

		/// <summary>
		/// Action Function.
        /// </summary>
		/// <param name="none">
		/// none
		/// </param>
		/// <returns>
		/// none
		/// </returns>
		/// <exception cref="">
		/// none
		/// </exception>
		protected override void Worker() {
            // The resource name keys the stored system-info read and appears in the start and end
            // traces.
            string resourceName = analyzeConfig.GetResourceName();
            LogUtilCLP.Trace(resourceName + " " + Resource.Actionstart);

            // Initialization
            ActionInit();

            // Declared once and reset to false for each process. It caps kill requests at one per
            // process per pass, whatever number of categories are in error.
            bool deleteProcessIdFlag;
			//---- システムリソース起動 ----//
			if (analyzeSystemResult) {
				LogUtilCLP.Trace(Resource.SystemActionStart);

				// Cleared on every pass so that a script started on an earlier pass does not block
				// this one.
				scriptExecFlg = false;
				daoAnalyzeSystemInfo = new ConfigurationFunction.Dao.AnalyzeSystemInfo();
				// A null record means no stored system state exists for this resource, and the
				// whole system-limit step is skipped.
				ConfigurationFunction.AnalyzeSystemInfo systemInfo = daoAnalyzeSystemInfo.Read(resourceName);
				if (systemInfo != null) {
					// Acts only on the rising edge: ErrorFlag true with OldErrorFlag false. A
					// condition still present on the next pass has OldErrorFlag set and fires no
					// new action.
					if ((systemInfo.SystemCpuInfo.ErrorFlag) && (!systemInfo.SystemCpuInfo.OldErrorFlag)) {

						ActionInfo eventInfo = new ActionInfo();
						// Example: PRACTICE "DISABLE" with EVENTLOG_REPORT set still takes the
						// else branch, so an event thread starts with "WARNING" and IsEventLogger
						// false. The event thread is started in both branches.
						if ((sgSystemLimitEventlogReport != null) && (sgSystemLimitPractice == "ENABLE")) { //エラー発生時に実行しSG未登録の時はWARNING
							eventInfo.IsEventLogger = true;
							eventInfo.SgParameter = sgSystemLimitEventlogReport;
						} else {
							eventInfo.IsEventLogger = false;
							eventInfo.SgParameter = "WARNING";
						}
						eventInfo.ResourceTag = "SYSTEM_LIMIT";
						eventInfo.Processid = 0;
						eventInfo.ProcessName = null;
						eventInfo.CreationDate = null;
						eventInfo.ErrorTime = systemInfo.SystemCpuInfo.ErrorTime;
						eventInfo.ProcessFullName = null;
						eventInfo.ProcessArgument = null;
						eventInfo.ErrType = ErrType.cpu;
						eventInfo.CurrentSize = systemInfo.SystemCpuInfo.CpuUtilization; //CPU使用率
						eventInfo.InitSize = 0;
						// CPU utilisation is reported against a fixed ceiling of 100, unlike
						// memory and swap, which use their stored total sizes.
						eventInfo.MaxSize = 100;
						eventInfo.UpdateCount = systemInfo.SystemCpuInfo.UpdateCount;
						eventInfo.SystemRate = sgSystemCPUCheckRate;
						eventInfo.SRAErrType = "cpu";
						ActionRunEvent(eventInfo, analyzeConfig);

						// Script handling depends on PRACTICE alone; the event above has already
						// been started whatever PRACTICE holds.
						if (sgSystemLimitPractice == "ENABLE") {
							if ((sgSystemLimitScriptExec != null) && (!scriptExecFlg)){
								ActionInfo scriptInfo = new ActionInfo();
								scriptInfo.SgParameter = sgSystemLimitScriptExec;
								scriptInfo.ResourceTag = "SYSTEM_LIMIT";
								scriptInfo.Processid = 0;
								scriptInfo.ProcessName = null;
								scriptInfo.CreationDate = null;
								scriptInfo.ErrorTime = systemInfo.SystemCpuInfo.ErrorTime;
								scriptInfo.ProcessFullName = null;
								scriptInfo.ProcessArgument = null;
								scriptInfo.ErrType = ErrType.cpu;
									scriptInfo.CurrentSize = systemInfo.SystemCpuInfo.CpuUtilization; //CPU使用率
								scriptInfo.InitSize = 0;
								scriptInfo.MaxSize = 100;
								scriptInfo.UpdateCount = systemInfo.SystemCpuInfo.UpdateCount;
								scriptInfo.SystemRate = sgSystemCPUCheckRate;
								// Set before the thread starts, so a later memory or swap error on
								// this pass finds the flag true and only writes a trace.
								scriptExecFlg = true;
								ActionRunscript(scriptInfo);
							}else{
								// This trace covers both a missing SCRIPT_EXEC setting and a
								// script already started on this pass, because both fail the same
								// condition.
								LogUtilCLP.Trace(string.Format(Resource.SystemLeakScriptNull, ErrType.cpu));
							}
						} else {
							LogUtilCLP.Trace(Resource.SystemActionDisable);
						}
					}

					// Same rising-edge rule as CPU; the memory sizes come from the stored
					// system-memory record.
					if ((systemInfo.SystemMemoryInfo.ErrorFlag) && (!systemInfo.SystemMemoryInfo.OldErrorFlag)) {
						ActionInfo eventInfo = new ActionInfo();
						if ((sgSystemLimitEventlogReport != null )  && (sgSystemLimitPractice == "ENABLE")){//エラー発生時に実行しSG未登録の時はWARNING
							eventInfo.IsEventLogger = true;
							eventInfo.SgParameter = sgSystemLimitEventlogReport;
						}else{
							eventInfo.IsEventLogger = false;
							eventInfo.SgParameter = "WARNING";
						}
						eventInfo.ResourceTag = "SYSTEM_LIMIT";
						eventInfo.Processid = 0;
						eventInfo.ProcessName = null;
						eventInfo.CreationDate = null;
						eventInfo.ErrorTime = systemInfo.SystemMemoryInfo.ErrorTime;
						eventInfo.ProcessFullName = null;
						eventInfo.ProcessArgument = null;
						eventInfo.ErrType = ErrType.memsize;
						eventInfo.CurrentSize = systemInfo.SystemMemoryInfo.CurrentSize;
						eventInfo.InitSize = systemInfo.SystemMemoryInfo.InitSize;
						eventInfo.MaxSize = systemInfo.SystemMemoryInfo.TotalSize;
						eventInfo.UpdateCount = systemInfo.SystemMemoryInfo.UpdateCount;
						eventInfo.SystemRate = sgSystemMemoryCheckRate;
						eventInfo.SRAErrType = "memory";
						ActionRunEvent(eventInfo, analyzeConfig);

						if (sgSystemLimitPractice == "ENABLE") {
							// Example: CPU and memory both newly in error. The CPU block starts
							// the script and sets scriptExecFlg, so this test fails and only the
							// trace below is written.
							if ((sgSystemLimitScriptExec != null) && (!scriptExecFlg)){
								ActionInfo scriptInfo = new ActionInfo();
								scriptInfo.SgParameter = sgSystemLimitScriptExec;
								scriptInfo.ResourceTag = "SYSTEM_LIMIT";
								scriptInfo.Processid = 0;
								scriptInfo.ProcessName = null;
								scriptInfo.CreationDate = null;
								scriptInfo.ErrorTime = systemInfo.SystemMemoryInfo.ErrorTime;
								scriptInfo.ProcessFullName = null;
								scriptInfo.ProcessArgument = null;
								scriptInfo.ErrType = ErrType.memsize;
								scriptInfo.CurrentSize = systemInfo.SystemMemoryInfo.CurrentSize;
								scriptInfo.InitSize = systemInfo.SystemMemoryInfo.InitSize;
								scriptInfo.MaxSize = systemInfo.SystemMemoryInfo.TotalSize;
								scriptInfo.UpdateCount = systemInfo.SystemMemoryInfo.UpdateCount;
								scriptInfo.SystemRate = sgSystemMemoryCheckRate;
								scriptExecFlg = true;
								ActionRunscript(scriptInfo);
							}else{
								LogUtilCLP.Trace(string.Format(Resource.SystemLeakScriptNull, ErrType.memsize));
							}
						} else {
							LogUtilCLP.Trace(Resource.SystemActionDisable);
						}
					}

					// Swap is checked last, so it gets the shared system-limit script only when
					// neither CPU nor memory started one on this pass.
					if ((systemInfo.SystemSwapInfo.ErrorFlag) && (!systemInfo.SystemSwapInfo.OldErrorFlag)) {
						ActionInfo eventInfo = new ActionInfo();
						if ((sgSystemLimitEventlogReport != null) && (sgSystemLimitPractice == "ENABLE")) { //エラー発生時に実行しSG未登録の時はWARNING
							eventInfo.IsEventLogger = true;
							eventInfo.SgParameter = sgSystemLimitEventlogReport;
						} else {
							eventInfo.IsEventLogger = false;
							eventInfo.SgParameter = "WARNING";
						}
						eventInfo.ResourceTag = "SYSTEM_LIMIT";
						eventInfo.Processid = 0;
						eventInfo.ProcessName = null;
						eventInfo.CreationDate = null;
						eventInfo.ErrorTime = systemInfo.SystemSwapInfo.ErrorTime;
						eventInfo.ProcessFullName = null;
						eventInfo.ProcessArgument = null;
						eventInfo.ErrType = ErrType.swchunk;
						eventInfo.CurrentSize = systemInfo.SystemSwapInfo.CurrentSize;
						eventInfo.InitSize = systemInfo.SystemSwapInfo.InitSize;
						eventInfo.MaxSize = systemInfo.SystemSwapInfo.TotalSize;
						eventInfo.UpdateCount = systemInfo.SystemSwapInfo.UpdateCount;
						eventInfo.SystemRate = sgSystemSwapCheckRate;
						eventInfo.SRAErrType = "swap";
						ActionRunEvent(eventInfo, analyzeConfig);

						if (sgSystemLimitPractice == "ENABLE") {
							// Same one-script-per-pass guard as CPU and memory.
							if ((sgSystemLimitScriptExec != null) && (!scriptExecFlg)){
								ActionInfo scriptInfo = new ActionInfo();
								scriptInfo.SgParameter = sgSystemLimitScriptExec;
								scriptInfo.ResourceTag = "SYSTEM_LIMIT";
								scriptInfo.Processid = 0;
								scriptInfo.ProcessName = null;
								scriptInfo.CreationDate = null;
								scriptInfo.ErrorTime = systemInfo.SystemSwapInfo.ErrorTime;
								scriptInfo.ProcessFullName = null;
								scriptInfo.ProcessArgument = null;
								scriptInfo.ErrType = ErrType.swchunk;
								scriptInfo.CurrentSize = systemInfo.SystemSwapInfo.CurrentSize;
								scriptInfo.InitSize = systemInfo.SystemSwapInfo.InitSize;
								scriptInfo.MaxSize = systemInfo.SystemSwapInfo.TotalSize;
								scriptInfo.UpdateCount = systemInfo.SystemSwapInfo.UpdateCount;
								scriptInfo.SystemRate = sgSystemSwapCheckRate;
								scriptExecFlg = true;
								ActionRunscript(scriptInfo);
							}else{
								LogUtilCLP.Trace(string.Format(Resource.SystemLeakScriptNull, ErrType.swchunk));
							}
						} else {
							LogUtilCLP.Trace(Resource.SystemActionDisable);
						}
					}
				}
            }

            //---- プロセスリソース起動 ----//
			LogUtilCLP.Trace(Resource.ProcessActionStart);
            // The process step runs whether or not the system step ran.
            daoAnalyzeProcessInfo = new ConfigurationFunction.Dao.AnalyzeProcessInfo();
            finPracticeProcess = new List<string>();
	   	    // Each result is only a key; the data acted on comes from the stored record read on
	   	    // the next line.
	   	    foreach (AnalyzeResult info in analyzeResult) {
		        deleteProcessIdFlag = false;
				// The lookup key holds the creation date and resource name as well as the pid. A
				// null record makes this process produce no actions.
				ConfigurationFunction.AnalyzeProcessInfo analyzeProcessInfo = daoAnalyzeProcessInfo.Read(info.ProcessId, info.ProcessName, info.CreationDate, analyzeConfig.GetResourceName());
                if (analyzeProcessInfo != null) {

					String processName = "";
					// processName is used for traces and for the same-name check. Example: full
					// name "C:\app\svc.exe" with argument " -a" gives "C:\app\svc.exe -a"; with an
					// empty argument it is the full name alone. The two parts are joined with no
					// separator.
					if (analyzeProcessInfo.ProcessArgument.Length != 0) {
						processName = analyzeProcessInfo.ProcessFullName + analyzeProcessInfo.ProcessArgument;
					} else {
						processName = analyzeProcessInfo.ProcessFullName;
					}

					//メモリーリークの処理
					if ((analyzeProcessInfo.MemoryLeak.ErrorFlag) && (!analyzeProcessInfo.MemoryLeak.OldErrorFlag)){
						ActionInfo eventInfo = new ActionInfo();
						if ((sgMemoryLeakEventlogReport != null )  && (sgMemoryLeakPractice == "ENABLE")){//エラー発生時に実行しSG未登録の時はWARNING
							eventInfo.IsEventLogger = true;
							eventInfo.SgParameter = sgMemoryLeakEventlogReport;
						}else{
							eventInfo.IsEventLogger = false;
							eventInfo.SgParameter = "WARNING";
						}
						eventInfo.Processid = analyzeProcessInfo.Processid;
						eventInfo.ProcessName = analyzeProcessInfo.ProcessName;
						eventInfo.CreationDate = analyzeProcessInfo.CreationDate;
						eventInfo.SystemRate = null;
						eventInfo.ProcessFullName = analyzeProcessInfo.ProcessFullName;
						eventInfo.ProcessArgument = analyzeProcessInfo.ProcessArgument;
						eventInfo.ResourceTag = "MEMORY_LEAK";
						eventInfo.ErrType = ErrType.memleak;
						eventInfo.ErrorTime = analyzeProcessInfo.MemoryLeak.ErrorTime;
						eventInfo.CurrentSize = analyzeProcessInfo.MemoryLeak.CurrentSize;
						eventInfo.InitSize = analyzeProcessInfo.MemoryLeak.InitSize;
						eventInfo.MaxSize = analyzeProcessInfo.MemoryLeak.MaxSize;
						eventInfo.UpdateCount = analyzeProcessInfo.MemoryLeak.UpdateCount;
						eventInfo.SRAErrType = "memory leak";
						ActionRunEvent(eventInfo, analyzeConfig);

						// With PRACTICE "ENABLE", kill and script are set up independently. A
						// missing kill setting does not prevent the script.
						if (sgMemoryLeakPractice == "ENABLE") {
							if (sgMemoryLeakProcessKill != null) {
								ActionInfo killInfo = new ActionInfo();
								killInfo.SgParameter = sgMemoryLeakProcessKill;
								killInfo.Processid = analyzeProcessInfo.Processid;
								killInfo.ProcessName = analyzeProcessInfo.ProcessName;
								killInfo.CreationDate = analyzeProcessInfo.CreationDate;
								killInfo.SystemRate = null;
								killInfo.ProcessFullName = analyzeProcessInfo.ProcessFullName;
								killInfo.ProcessArgument = analyzeProcessInfo.ProcessArgument;
								killInfo.ResourceTag = "MEMORY_LEAK";
								killInfo.ErrType = ErrType.memleak;
								killInfo.ErrorTime = analyzeProcessInfo.MemoryLeak.ErrorTime;
								killInfo.CurrentSize = analyzeProcessInfo.MemoryLeak.CurrentSize;
								killInfo.InitSize = analyzeProcessInfo.MemoryLeak.InitSize;	
								killInfo.MaxSize = analyzeProcessInfo.MemoryLeak.MaxSize;
								killInfo.UpdateCount = analyzeProcessInfo.MemoryLeak.UpdateCount;
								// The flag is set before the kill thread starts, so the file,
								// thread and CPU checks for this same process skip their own kill
								// requests.
								deleteProcessIdFlag = true;
								ActionRunKill(killInfo);
							} else {
								LogUtilCLP.Trace(string.Format(Resource.ProcessLeakkillNull, ErrType.memleak, processName , analyzeProcessInfo.Processid));
							}
							// Call Script
							if (sgMemoryLeakScriptExec != null) {
								// The script carries the same process and memory-leak figures as
								// the kill request. Scripts are not limited to one per process, so
								// several categories can each start one.
								ActionInfo scriptInfo = new ActionInfo();
								scriptInfo.SgParameter = sgMemoryLeakScriptExec;
								scriptInfo.Processid = analyzeProcessInfo.Processid;
								scriptInfo.ProcessName = analyzeProcessInfo.ProcessName;
								scriptInfo.CreationDate = analyzeProcessInfo.CreationDate;
								scriptInfo.SystemRate = null;
								scriptInfo.ProcessFullName = analyzeProcessInfo.ProcessFullName;
								scriptInfo.ProcessArgument = analyzeProcessInfo.ProcessArgument;
								scriptInfo.ResourceTag = "MEMORY_LEAK";
								scriptInfo.ErrType = ErrType.memleak;
								scriptInfo.ErrorTime = analyzeProcessInfo.MemoryLeak.ErrorTime;
								scriptInfo.CurrentSize = analyzeProcessInfo.MemoryLeak.CurrentSize;
								scriptInfo.InitSize = analyzeProcessInfo.MemoryLeak.InitSize;	
								scriptInfo.MaxSize = analyzeProcessInfo.MemoryLeak.MaxSize;
								scriptInfo.UpdateCount = analyzeProcessInfo.MemoryLeak.UpdateCount;
								ActionRunscript(scriptInfo);
							} else {
								LogUtilCLP.Trace(string.Format(Resource.ProcessLeakScriptNull, ErrType.memleak, processName , analyzeProcessInfo.Processid));
							}
						} else {
							LogUtilCLP.Trace(string.Format(Resource.ProcessActionDisable, ErrType.memleak, processName, analyzeProcessInfo.Processid));
						}
					}

					//ファイルリークの処理
					if ((analyzeProcessInfo.FileLeak.ErrorFlag) && (!analyzeProcessInfo.FileLeak.OldErrorFlag)){
						ActionInfo eventInfo = new ActionInfo();
						if ((sgFileLeakEventlogReport != null )  && (sgFileLeakPractice == "ENABLE")){//エラー発生時に実行しSG未登録の時はWARNING
							eventInfo.IsEventLogger = true;
							eventInfo.SgParameter = sgFileLeakEventlogReport;
						}else{
							eventInfo.IsEventLogger = false;
							eventInfo.SgParameter = "WARNING";
						}
						eventInfo.Processid = analyzeProcessInfo.Processid;
						eventInfo.ProcessName = analyzeProcessInfo.ProcessName;
						eventInfo.CreationDate = analyzeProcessInfo.CreationDate;
						eventInfo.SystemRate = null;
						eventInfo.ProcessFullName = analyzeProcessInfo.ProcessFullName;
						eventInfo.ProcessArgument = analyzeProcessInfo.ProcessArgument;
						eventInfo.ResourceTag = "FILE_LEAK";
						eventInfo.ErrType = ErrType.fileleak;
						eventInfo.ErrorTime = analyzeProcessInfo.FileLeak.ErrorTime;
						eventInfo.CurrentSize = analyzeProcessInfo.FileLeak.CurrentSize;
						eventInfo.InitSize = analyzeProcessInfo.FileLeak.InitSize;
						eventInfo.MaxSize = analyzeProcessInfo.FileLeak.MaxSize;
						eventInfo.UpdateCount = analyzeProcessInfo.FileLeak.UpdateCount;
						eventInfo.SRAErrType = "file leak";
						ActionRunEvent(eventInfo, analyzeConfig);

						if (sgFileLeakPractice == "ENABLE") {
							if (sgFileLeakProcessKill != null) {
								// Example: memory and file leak both new on this pass. The memory
								// kill set the flag, so this branch only traces
								// ProcessLeakStopFlgIsTrue, and the file-leak script below still
								// runs.
								if (!(deleteProcessIdFlag)) {
									ActionInfo killInfo = new ActionInfo();
									killInfo.SgParameter = sgFileLeakProcessKill;
									killInfo.Processid = analyzeProcessInfo.Processid;
									killInfo.ProcessName = analyzeProcessInfo.ProcessName;
									killInfo.CreationDate = analyzeProcessInfo.CreationDate;
									killInfo.SystemRate = null;
									killInfo.ProcessFullName = analyzeProcessInfo.ProcessFullName;
									killInfo.ProcessArgument = analyzeProcessInfo.ProcessArgument;
									killInfo.ResourceTag = "FILE_LEAK";
									killInfo.ErrType = ErrType.fileleak;
									killInfo.ErrorTime = analyzeProcessInfo.FileLeak.ErrorTime;
									killInfo.CurrentSize = analyzeProcessInfo.FileLeak.CurrentSize;
									killInfo.InitSize = analyzeProcessInfo.FileLeak.InitSize;	
									killInfo.MaxSize = analyzeProcessInfo.FileLeak.MaxSize;
									killInfo.UpdateCount = analyzeProcessInfo.FileLeak.UpdateCount;
									deleteProcessIdFlag = true;
									ActionRunKill(killInfo);
								} else {
									LogUtilCLP.Trace(string.Format(Resource.ProcessLeakStopFlgIsTrue, ErrType.fileleak, processName, analyzeProcessInfo.Processid));
								}
							} else {
								LogUtilCLP.Trace(string.Format(Resource.ProcessLeakkillNull, ErrType.fileleak, processName, analyzeProcessInfo.Processid));
							}
							// Call Script
							if (sgFileLeakScriptExec != null) {
								ActionInfo scriptInfo = new ActionInfo();
								scriptInfo.SgParameter = sgFileLeakScriptExec;
								scriptInfo.Processid = analyzeProcessInfo.Processid;
								scriptInfo.ProcessName = analyzeProcessInfo.ProcessName;
								scriptInfo.CreationDate = analyzeProcessInfo.CreationDate;
								scriptInfo.SystemRate = null;
								scriptInfo.ProcessFullName = analyzeProcessInfo.ProcessFullName;
								scriptInfo.ProcessArgument = analyzeProcessInfo.ProcessArgument;
								scriptInfo.ResourceTag = "FILE_LEAK";
								scriptInfo.ErrType = ErrType.fileleak;
								scriptInfo.ErrorTime = analyzeProcessInfo.FileLeak.ErrorTime;
								scriptInfo.CurrentSize = analyzeProcessInfo.FileLeak.CurrentSize;
								scriptInfo.InitSize = analyzeProcessInfo.FileLeak.InitSize;	
								scriptInfo.MaxSize = analyzeProcessInfo.FileLeak.MaxSize;
								scriptInfo.UpdateCount = analyzeProcessInfo.FileLeak.UpdateCount;
								ActionRunscript(scriptInfo);
							} else {
								LogUtilCLP.Trace(string.Format(Resource.ProcessLeakScriptNull, ErrType.fileleak, processName , analyzeProcessInfo.Processid));
							}
						} else {
							LogUtilCLP.Trace(string.Format(Resource.ProcessActionDisable, ErrType.fileleak, processName, analyzeProcessInfo.Processid));
						}
					}

					//スレッドリークの処理
					if ((analyzeProcessInfo.ThreadLeak.ErrorFlag) && (!analyzeProcessInfo.ThreadLeak.OldErrorFlag)){
						ActionInfo eventInfo = new ActionInfo();
						if ((sgThreadLeakEventlogReport != null )  && (sgThreadLeakPractice == "ENABLE")){//エラー発生時に実行しSG未登録の時はWARNING
							eventInfo.IsEventLogger = true;
							eventInfo.SgParameter = sgThreadLeakEventlogReport;
						}else{
							eventInfo.IsEventLogger = false;
							eventInfo.SgParameter = "WARNING";
						}
						eventInfo.Processid = analyzeProcessInfo.Processid;
						eventInfo.ProcessName = analyzeProcessInfo.ProcessName;
						eventInfo.CreationDate = analyzeProcessInfo.CreationDate;
						eventInfo.SystemRate = null;
						eventInfo.ProcessFullName = analyzeProcessInfo.ProcessFullName;
						eventInfo.ProcessArgument = analyzeProcessInfo.ProcessArgument;
						eventInfo.ResourceTag = "THREAD_LEAK";
						eventInfo.ErrType = ErrType.threadleak;
						eventInfo.ErrorTime = analyzeProcessInfo.ThreadLeak.ErrorTime;
						eventInfo.CurrentSize = analyzeProcessInfo.ThreadLeak.CurrentSize;
						eventInfo.InitSize = analyzeProcessInfo.ThreadLeak.InitSize;
						eventInfo.MaxSize = analyzeProcessInfo.ThreadLeak.MaxSize;
						eventInfo.UpdateCount = analyzeProcessInfo.ThreadLeak.UpdateCount;
						eventInfo.SRAErrType = "thread leak";
						ActionRunEvent(eventInfo, analyzeConfig);

						if (sgThreadLeakPractice == "ENABLE") {
							if (sgThreadLeakProcessKill != null) {
								// The kill request is skipped when an earlier category already
								// asked to kill this process.
								if (!(deleteProcessIdFlag)) {
									ActionInfo killInfo = new ActionInfo();
									killInfo.SgParameter = sgThreadLeakProcessKill;
									killInfo.Processid = analyzeProcessInfo.Processid;
									killInfo.ProcessName = analyzeProcessInfo.ProcessName;
									killInfo.CreationDate = analyzeProcessInfo.CreationDate;
									killInfo.SystemRate = null;
									killInfo.ProcessFullName = analyzeProcessInfo.ProcessFullName;
									killInfo.ProcessArgument = analyzeProcessInfo.ProcessArgument;
									killInfo.ResourceTag = "THREAD_LEAK";
									killInfo.ErrType = ErrType.threadleak;
									killInfo.ErrorTime = analyzeProcessInfo.ThreadLeak.ErrorTime;
									killInfo.CurrentSize = analyzeProcessInfo.ThreadLeak.CurrentSize;
									killInfo.InitSize = analyzeProcessInfo.ThreadLeak.InitSize;	
									killInfo.MaxSize = analyzeProcessInfo.ThreadLeak.MaxSize;
									killInfo.UpdateCount = analyzeProcessInfo.ThreadLeak.UpdateCount;
									deleteProcessIdFlag = true;
									ActionRunKill(killInfo);
								} else {
									LogUtilCLP.Trace(string.Format(Resource.ProcessLeakStopFlgIsTrue, ErrType.threadleak, processName, analyzeProcessInfo.Processid));
								}
							} else {
								LogUtilCLP.Trace(string.Format(Resource.ProcessLeakkillNull, ErrType.threadleak, processName, analyzeProcessInfo.Processid));
							}
							// Call Script
							if (sgThreadLeakScriptExec != null) {
								ActionInfo scriptInfo = new ActionInfo();
								scriptInfo.SgParameter = sgThreadLeakScriptExec;
								scriptInfo.Processid = analyzeProcessInfo.Processid;
								scriptInfo.ProcessName = analyzeProcessInfo.ProcessName;
								scriptInfo.CreationDate = analyzeProcessInfo.CreationDate;
								scriptInfo.SystemRate = null;
								scriptInfo.ProcessFullName = analyzeProcessInfo.ProcessFullName;
								scriptInfo.ProcessArgument = analyzeProcessInfo.ProcessArgument;
								scriptInfo.ResourceTag = "THREAD_LEAK";
								scriptInfo.ErrType = ErrType.threadleak;
								scriptInfo.ErrorTime = analyzeProcessInfo.ThreadLeak.ErrorTime;
								scriptInfo.CurrentSize = analyzeProcessInfo.ThreadLeak.CurrentSize;
								scriptInfo.InitSize = analyzeProcessInfo.ThreadLeak.InitSize;	
								scriptInfo.MaxSize = analyzeProcessInfo.ThreadLeak.MaxSize;
								scriptInfo.UpdateCount = analyzeProcessInfo.ThreadLeak.UpdateCount;
								ActionRunscript(scriptInfo);
							} else {
								LogUtilCLP.Trace(string.Format(Resource.ProcessLeakScriptNull, ErrType.threadleak, processName , analyzeProcessInfo.Processid));
							}
						} else {
							LogUtilCLP.Trace(string.Format(Resource.ProcessActionDisable, ErrType.threadleak, processName, analyzeProcessInfo.Processid));
						}
					}

					//プロセスCPU負荷の処理
					if ((analyzeProcessInfo.CpuRate.ErrorFlag) && (!analyzeProcessInfo.CpuRate.OldErrorFlag)){
						ActionInfo eventInfo = new ActionInfo();
						if ((sgCPULoadEventlogReport != null )  && (sgCPULoadPractice == "ENABLE")){//エラー発生時に実行しSG未登録の時はWARNING
							eventInfo.IsEventLogger = true;
							eventInfo.SgParameter = sgCPULoadEventlogReport;
						}else{
							eventInfo.IsEventLogger = false;
							eventInfo.SgParameter = "WARNING";
						}
						eventInfo.Processid = analyzeProcessInfo.Processid;
						eventInfo.ProcessName = analyzeProcessInfo.ProcessName;
						eventInfo.CreationDate = analyzeProcessInfo.CreationDate;
						eventInfo.SystemRate = null;
						eventInfo.ProcessFullName = analyzeProcessInfo.ProcessFullName;
						eventInfo.ProcessArgument = analyzeProcessInfo.ProcessArgument;
						eventInfo.ResourceTag = "CPU_LOAD";
						eventInfo.ErrType = ErrType.cpu;
						eventInfo.ErrorTime = analyzeProcessInfo.CpuRate.ErrorTime;
						eventInfo.CurrentSize = analyzeProcessInfo.CpuRate.CpuUtilization; //CPU使用率（現在）
						// CPU events send InitSize 0 and use the stored maximum utilisation as
						// MaxSize, not a fixed 100 as the system CPU event does.
						eventInfo.InitSize = 0;
						eventInfo.MaxSize = analyzeProcessInfo.CpuRate.CpuUtilizationMax; //CPU使用率（最大）
						eventInfo.UpdateCount = analyzeProcessInfo.CpuRate.UpdateCount;
						eventInfo.SRAErrType = "cpu";
						ActionRunEvent(eventInfo, analyzeConfig);

						if (sgCPULoadPractice == "ENABLE") {
							if (sgCPULoadProcessKill != null) {
								// The same one-kill-per-process guard as for file and thread
								// leaks.
								if (!deleteProcessIdFlag) {
									ActionInfo killInfo = new ActionInfo();
									killInfo.SgParameter = sgCPULoadProcessKill;
									killInfo.Processid = analyzeProcessInfo.Processid;
									killInfo.ProcessName = analyzeProcessInfo.ProcessName;
									killInfo.CreationDate = analyzeProcessInfo.CreationDate;
									killInfo.SystemRate = null;
									killInfo.ProcessFullName = analyzeProcessInfo.ProcessFullName;
									killInfo.ProcessArgument = analyzeProcessInfo.ProcessArgument;
									killInfo.ResourceTag = "CPU_LOAD";
									killInfo.ErrType = ErrType.cpu;
									killInfo.ErrorTime = analyzeProcessInfo.CpuRate.ErrorTime;
									killInfo.CurrentSize = analyzeProcessInfo.CpuRate.CpuUtilization; //CPU使用率（現在）
									killInfo.InitSize = 0;
									killInfo.MaxSize = analyzeProcessInfo.CpuRate.CpuUtilizationMax; //CPU使用率（最大）
									killInfo.UpdateCount = analyzeProcessInfo.CpuRate.UpdateCount;
									deleteProcessIdFlag = true;
									ActionRunKill(killInfo);
								} else {
									LogUtilCLP.Trace(string.Format(Resource.ProcessLeakStopFlgIsTrue, ErrType.cpu, processName, analyzeProcessInfo.Processid));
								}
							} else {
								LogUtilCLP.Trace(string.Format(Resource.ProcessLeakkillNull, ErrType.cpu, processName, analyzeProcessInfo.Processid));
							}
							// Call Script
							if (sgCPULoadScriptExec != null) {
								// The script still starts when the kill above was skipped because
								// of the flag.
								ActionRunscript(new ActionInfo() {
									SgParameter = sgCPULoadScriptExec,
									Processid = analyzeProcessInfo.Processid,
									ProcessName = analyzeProcessInfo.ProcessName,
									CreationDate = analyzeProcessInfo.CreationDate,
									SystemRate = null,
									ProcessFullName = analyzeProcessInfo.ProcessFullName,
									ProcessArgument = analyzeProcessInfo.ProcessArgument,
									ResourceTag = "CPU_LOAD",
									ErrType = ErrType.cpu,
									ErrorTime = analyzeProcessInfo.CpuRate.ErrorTime,
									CurrentSize = analyzeProcessInfo.CpuRate.CpuUtilization, //CPU使用率（現在）
									InitSize = 0,
									MaxSize = analyzeProcessInfo.CpuRate.CpuUtilizationMax, //CPU使用率（最大）
									UpdateCount = analyzeProcessInfo.CpuRate.UpdateCount
								});
							} else {
									LogUtilCLP.Trace(string.Format(Resource.ProcessLeakScriptNull, ErrType.cpu, processName, analyzeProcessInfo.Processid));
							}
						} else {
							LogUtilCLP.Trace(string.Format(Resource.ProcessActionDisable, ErrType.cpu, processName, analyzeProcessInfo.Processid));
						}
					}

					//同名プロセス存在数超えの処理
					if (((analyzeProcessInfo.SameNameProc.ErrorFlag) && (!analyzeProcessInfo.SameNameProc.OldErrorFlag)) && (!finPracticeProcess.Contains(processName))){
						// The name is added before the event is built, so later instances with the
						// same name and argument are skipped on this pass even when the actions
						// below are disabled.
						finPracticeProcess.Add(processName);
						ActionInfo eventInfo = new ActionInfo();
						if ((sgSameNameProcEventlogReport != null )  && (sgSameNameProcPractice == "ENABLE")){//エラー発生時に実行しSG未登録の時はWARNING
							eventInfo.IsEventLogger = true;
							eventInfo.SgParameter = sgSameNameProcEventlogReport;
						}else{
							eventInfo.IsEventLogger = false;
							eventInfo.SgParameter = "WARNING";
						}
						eventInfo.Processid = analyzeProcessInfo.Processid;
						eventInfo.ProcessName = analyzeProcessInfo.ProcessName;
						eventInfo.CreationDate = analyzeProcessInfo.CreationDate;
						eventInfo.SystemRate = null;
						eventInfo.ProcessFullName = analyzeProcessInfo.ProcessFullName;
						eventInfo.ProcessArgument = analyzeProcessInfo.ProcessArgument;
						eventInfo.ResourceTag = "PROC_COUNT";
						eventInfo.ErrType = ErrType.proc_count;
						eventInfo.ErrorTime = analyzeProcessInfo.SameNameProc.ErrorTime;
						eventInfo.CurrentSize = analyzeProcessInfo.SameNameProc.CurrentSize;
						// This event sets only CurrentSize among the size fields; InitSize,
						// MaxSize and UpdateCount keep whatever ActionInfo starts with.
						eventInfo.SRAErrType = "same name process";
						ActionRunEvent(eventInfo, analyzeConfig);

						// Same-name handling has no kill step; only an event and an optional
						// script.
						if (sgSameNameProcPractice == "ENABLE") {
							if (sgSameNameProcScriptExec != null) {
								ActionRunscript(new ActionInfo() {
									SgParameter = sgSameNameProcScriptExec,
									Processid = analyzeProcessInfo.Processid,
									ProcessName = analyzeProcessInfo.ProcessName,
									CreationDate = analyzeProcessInfo.CreationDate,
									SystemRate = null,
									ProcessFullName = analyzeProcessInfo.ProcessFullName,
									ProcessArgument = analyzeProcessInfo.ProcessArgument,
									ResourceTag = "PROC_COUNT",
									ErrType = ErrType.proc_count,
									ErrorTime = analyzeProcessInfo.SameNameProc.ErrorTime,
									CurrentSize = analyzeProcessInfo.SameNameProc.CurrentSize
								});
							} else {
								LogUtilCLP.Trace(string.Format(Resource.ProcessLeakScriptNull, ErrType.proc_count, processName, analyzeProcessInfo.Processid));
							}
						} else {
							LogUtilCLP.Trace(string.Format(Resource.ProcessActionDisable, ErrType.proc_count, processName, analyzeProcessInfo.Processid));
						}
					}
				}
			}
			//---- ディスクリソース断片局起動 ----//
            ActionDiskResource();
            //---- ディスクリソース消費起動 ----//
            ActionDiskCapacityResource();
            // The end trace is written as soon as all threads have been started. Worker does not
            // wait for any event, kill or script thread to finish.
            LogUtilCLP.Trace(resourceName + " " + Resource.Actionend);
        }

	    /// <summary>
        /// アクション：イベントログ出力の処理
	    /// </summary>
	    /// <param name="eventInfo">
	    /// the next action information for performing eventlog output
	    /// </param>
	    /// <param name="haSrmAnalyze">
	    /// the analyze config file information
	    /// </param>
	    /// <exception cref="">
	    /// none
	    /// </exception>
        public static void ActionRunEvent(ActionInfo eventInfo, HaSrmAnalyze haSrmAnalyze) {
			LogUtilCLP.Trace(string.Format(Resource.MethodStart, "Action", "ActionRunEvent"));

            // The event runs on its own thread, so a slow event write does not hold up the
            // remaining checks in Worker.
            Thread thread = new Thread(new ActionEventLog(eventInfo, haSrmAnalyze.GetResourceName()).EventLog);
			// A background thread does not keep the process alive at shutdown, so a pending event
			// can be lost if the process exits first.
			thread.IsBackground = true;

            try {
	      		// Only a failure to start the thread is caught and traced here. Exceptions thrown
	      		// later inside EventLog are outside this try block.
	      		thread.Start();
	    	} catch (Exception e) {
				LogUtilCLP.Trace(e.ToString());
            }

			LogUtilCLP.Trace(string.Format(Resource.MethodEnd, "Action", "ActionRunEvent"));
        }

	     /// <summary>
	     /// アクション：プロセスのキルの処理
	     /// </summary>
	     /// <param name="killInfo">
	     /// the next action information for performing kill process
	     /// </param>
	     /// <exception cref="">
	     /// none
         /// </exception>
		public static void ActionRunKill(ActionInfo killInfo) {
			LogUtilCLP.Trace(string.Format(Resource.MethodStart, "Action", "ActionRunKill"));

			// The kill runs on its own thread. The caller has already set its one-kill flag, so a
			// failed start does not let another category issue a kill on the same pass.
			Thread thread = new Thread(new ActionProcessKill(killInfo).Execute);
			thread.IsBackground = true;

            try {
	      		thread.Start();
	    	} catch (Exception e) {
				LogUtilCLP.Trace(e.ToString());
            }

			LogUtilCLP.Trace(string.Format(Resource.MethodEnd, "Action", "ActionRunKill"));
        }

	     /// <summary>
	     /// アクション：スクリプトの動作の処理
	     /// </summary>
	     /// <param name="ScriptInfo">
	     /// the next action information for performing script operation
	     /// </param>
	     /// <exception cref="">
	     /// none
	     /// </exception>
		public static void ActionRunscript(ActionInfo ScriptInfo) {
			LogUtilCLP.Trace(string.Format(Resource.MethodStart, "Action", "ActionRunscript"));

			// Scripts run on separate background threads; several scripts started in one pass run
			// at the same time, with no ordering between them.
			Thread thread = new Thread(new ActionScript(ScriptInfo).Execute);
			thread.IsBackground = true;

            try {
	      		thread.Start();
	    	} catch (Exception e) {
				LogUtilCLP.Trace(e.ToString());
            }

			LogUtilCLP.Trace(string.Format(Resource.MethodEnd, "Action", "ActionRunscript"));
        }

		/// <summary>
		/// SG分岐の初期化
		/// </summary>
		/// <param name="none">
		/// none
		/// </param>
		/// <returns>
		/// none
		/// </returns>
		/// <exception cref="">
		/// none
		/// </exception>
		private void ActionInit(){
			LogUtilCLP.Trace(string.Format(Resource.MethodStart,"Action","ActionInit"));
			// Settings are read again on every pass, so configuration changes apply from the next
			// Worker call. Each value is read as a (section, key) pair from this resource's
			// configuration.
			sgMemoryLeakPractice = ActionGetSG.ActionConfig("MEMORY_LEAK","PRACTICE",analyzeConfig);
			sgMemoryLeakEventlogReport = ActionGetSG.ActionConfig("MEMORY_LEAK","EVENTLOG_REPORT",analyzeConfig);
			sgMemoryLeakProcessKill = ActionGetSG.ActionConfig("MEMORY_LEAK","PROCESS_KILL",analyzeConfig);
			sgMemoryLeakScriptExec = ActionGetSG.ActionConfig("MEMORY_LEAK","SCRIPT_EXEC",analyzeConfig);
			sgFileLeakPractice = ActionGetSG.ActionConfig("FILE_LEAK","PRACTICE",analyzeConfig);
			sgFileLeakEventlogReport = ActionGetSG.ActionConfig("FILE_LEAK","EVENTLOG_REPORT",analyzeConfig);
			sgFileLeakProcessKill = ActionGetSG.ActionConfig("FILE_LEAK","PROCESS_KILL",analyzeConfig);
			sgFileLeakScriptExec = ActionGetSG.ActionConfig("FILE_LEAK","SCRIPT_EXEC",analyzeConfig);
			sgThreadLeakPractice = ActionGetSG.ActionConfig("THREAD_LEAK","PRACTICE",analyzeConfig);
			sgThreadLeakEventlogReport = ActionGetSG.ActionConfig("THREAD_LEAK","EVENTLOG_REPORT",analyzeConfig);
			sgThreadLeakProcessKill = ActionGetSG.ActionConfig("THREAD_LEAK","PROCESS_KILL",analyzeConfig);
			sgThreadLeakScriptExec = ActionGetSG.ActionConfig("THREAD_LEAK","SCRIPT_EXEC",analyzeConfig);
			sgCPULoadPractice = ActionGetSG.ActionConfig("CPU_LOAD","PRACTICE",analyzeConfig);
			sgCPULoadEventlogReport = ActionGetSG.ActionConfig("CPU_LOAD","EVENTLOG_REPORT",analyzeConfig);
			sgCPULoadProcessKill = ActionGetSG.ActionConfig("CPU_LOAD","PROCESS_KILL",analyzeConfig);
			sgCPULoadScriptExec = ActionGetSG.ActionConfig("CPU_LOAD","SCRIPT_EXEC",analyzeConfig);
			// The same-name settings come from the PROC_COUNT_LIMITED section, while the events
			// and scripts they drive use the tag "PROC_COUNT".
			sgSameNameProcPractice = ActionGetSG.ActionConfig("PROC_COUNT_LIMITED","PRACTICE",analyzeConfig);
			sgSameNameProcEventlogReport = ActionGetSG.ActionConfig("PROC_COUNT_LIMITED","EVENTLOG_REPORT",analyzeConfig);
			sgSameNameProcScriptExec = ActionGetSG.ActionConfig("PROC_COUNT_LIMITED","SCRIPT_EXEC",analyzeConfig);
			sgSystemLimitPractice = ActionGetSG.ActionConfig("SYSTEM_LIMIT","PRACTICE",analyzeConfig);
			sgSystemLimitEventlogReport = ActionGetSG.ActionConfig("SYSTEM_LIMIT","EVENTLOG_REPORT",analyzeConfig);
			sgSystemLimitScriptExec = ActionGetSG.ActionConfig("SYSTEM_LIMIT","SCRIPT_EXEC",analyzeConfig);
			// These come from the analyze configuration rather than the action sections, and are
			// passed on only as SystemRate text.
			sgSystemCPUCheckRate = ActionGetSG.ActionAnalyzeConfig("SYS_CPU_CHECK_RATE",analyzeConfig);
			sgSystemMemoryCheckRate = ActionGetSG.ActionAnalyzeConfig("SYS_MEMORY_CHECK_RATE",analyzeConfig);
			sgSystemSwapCheckRate = ActionGetSG.ActionAnalyzeConfig("SYS_SWAP_CHECK_RATE",analyzeConfig);
			sgDiskFragmentPractice = null;
            sgDiskFragmentEventlogReport = null;
            sgDiskFragmentScriptexec = null;
			// Capacity settings share one PRACTICE, EVENTLOG_REPORT and SCRIPT_EXEC for all
			// drives; per-drive thresholds come from the mount-point list read next.
			sgDiskCapacityPractice = ActionGetSG.ActionConfig("DISKCAPACITY","PRACTICE",analyzeConfig);
			sgDiskCapacityEventlogReport = ActionGetSG.ActionConfig("DISKCAPACITY","EVENTLOG_REPORT",analyzeConfig);
			sgDiskCapacityScriptexec = ActionGetSG.ActionConfig("DISKCAPACITY","SCRIPT_EXEC",analyzeConfig);
			// The mount-point entries are reloaded on every pass together with the other settings.
			sgDiskInfoList = analyzeConfig.GetValue("DISKCAPACITY").GetMountpoint();
			
			LogUtilCLP.Trace(string.Format(Resource.MethodEnd,"Action","ActionInit"));
		}

		/// <summary>
		/// Handles disk fragmentation with the same rising-edge rule as processes, but it has no
		/// kill step and its events carry no process data.
		/// </summary>
		private void ActionDiskResource() {
			LogUtilCLP.Trace(Resource.DiskActionStart);
			ConfigurationFunction.Dao.AnalyzeDiskInfo daoAnalyzeDiskInfo = new ConfigurationFunction.Dao.AnalyzeDiskInfo();
			// A null disk result list throws on this loop, as the foreach has nothing to
			// enumerate.
			foreach (AnalyzeDiskResult resourceInfo in analyzeDiskResultList) {
                // ディスク断片局チェック
                ConfigurationFunction.AnalyzeDiskInfo daoAnalyzeDiskInfoResult = daoAnalyzeDiskInfo.Read(resourceInfo.DriveLetter);
				// Skipped when there is no stored record for the drive or when fragmentation was
				// already in error on the previous pass.
				if ((daoAnalyzeDiskInfoResult != null) && (daoAnalyzeDiskInfoResult.DiskFragment.ErrorFlag) && (!daoAnalyzeDiskInfoResult.DiskFragment.OldErrorFlag)) {
					ActionInfo eventInfo = new ActionInfo();
					if ((sgDiskFragmentEventlogReport != null )  && (sgDiskFragmentPractice == "ENABLE")){//エラー発生時に実行しSG未登録の時はWARNING
						eventInfo.IsEventLogger = true;
						eventInfo.SgParameter = sgDiskFragmentEventlogReport;
					}else{
						eventInfo.IsEventLogger = false;
						eventInfo.SgParameter = "WARNING";
					}
					eventInfo.ResourceTag = "DISK_RESOURCE";
					eventInfo.ErrType = ErrType.fragment;
                    eventInfo.DriveLetter = daoAnalyzeDiskInfoResult.DriveLetter;
					eventInfo.ErrorTime = daoAnalyzeDiskInfoResult.DiskFragment.ErrorTime;
					eventInfo.CurrentSize = daoAnalyzeDiskInfoResult.DiskFragment.CurrentRate;
					eventInfo.MaxSize = daoAnalyzeDiskInfoResult.DiskFragment.MaxRate;
					eventInfo.UpdateCount = daoAnalyzeDiskInfoResult.DiskFragment.UpdateCount;
					eventInfo.InitSize = 0;
					eventInfo.Processid = 0;
					eventInfo.ProcessName = null;
					eventInfo.CreationDate = null;
					eventInfo.SystemRate = null;
					eventInfo.ProcessFullName = null;
					eventInfo.ProcessArgument = null;
					ActionRunEvent(eventInfo, analyzeConfig);

					// The script decision depends only on the fragment PRACTICE setting; the event
					// has already been started above.
					if (sgDiskFragmentPractice == "ENABLE") {
						if (sgDiskFragmentScriptexec != null) {
							ActionInfo ScriptInfo = new ActionInfo();
							ScriptInfo.SgParameter = sgDiskFragmentScriptexec;
							ScriptInfo.ResourceTag = "DISK_RESOURCE";
							ScriptInfo.ErrType = ErrType.fragment;
							ScriptInfo.DriveLetter = daoAnalyzeDiskInfoResult.DriveLetter;
							ScriptInfo.ErrorTime = daoAnalyzeDiskInfoResult.DiskFragment.ErrorTime;
							ScriptInfo.CurrentSize = daoAnalyzeDiskInfoResult.DiskFragment.CurrentRate;
							ScriptInfo.MaxSize = daoAnalyzeDiskInfoResult.DiskFragment.MaxRate;
							ScriptInfo.UpdateCount = daoAnalyzeDiskInfoResult.DiskFragment.UpdateCount;
							ScriptInfo.InitSize = 0;
							ScriptInfo.Processid = 0;
							ScriptInfo.ProcessName = null;
							ScriptInfo.CreationDate = null;
							ScriptInfo.SystemRate = null;
							ScriptInfo.ProcessFullName = null;
							ScriptInfo.ProcessArgument = null;
							ActionRunscript(ScriptInfo);
						} else {
							LogUtilCLP.Trace(string.Format(Resource.DiskLeakScriptNull, ErrType.fragment, daoAnalyzeDiskInfoResult.DriveLetter));
						}
					} else {
						LogUtilCLP.Trace(string.Format(Resource.DiskActionDisable, ErrType.fragment, daoAnalyzeDiskInfoResult.DriveLetter));
					}
				}
			}
		}

		/// <summary>
		/// Handles disk capacity: it finds each drive's thresholds, starts one event per newly set
		/// threshold bit, and then starts at most one script per drive.
		/// </summary>
		private void ActionDiskCapacityResource() {
			LogUtilCLP.Trace(Resource.DiskCapacityActionStart);
			daoAnalyzeDiskCapacityInfo = new ConfigurationFunction.Dao.AnalyzeDiskCapacityInfo();
			foreach (AnalyzeDiskResult resourceInfo in analyzeDiskCapacityResultList) {
				// Only results for this resource are handled; the others in the same list are
				// skipped without a trace.
				if (resourceInfo.ResourceName == analyzeConfig.GetResourceName()) {
					bool errFlag = false;
                    // ディスク容量チェック
					ConfigurationFunction.AnalyzeDiskCapacityInfo capacityInfo = daoAnalyzeDiskCapacityInfo.Read(resourceInfo.DriveLetter, resourceInfo.ResourceName);
					// Without a stored capacity record the drive gets no events and no script.
					if (capacityInfo != null) {
						// Drives are matched by their first character, in upper case. Example:
						// "d:" becomes 'D'. An empty DriveLetter string would throw here.
						char read_drive_letter = resourceInfo.DriveLetter.ToUpper()[0];
						// Thresholds default to 0 when no mount point matches or a check is off;
						// they are used only as SystemRate text in the events below.
						double notice_check_rate = 0;
						ulong notice_check_size = 0;
						double warning_check_rate = 0;
						ulong warning_check_size = 0;
						// Stops at the first entry whose mount point starts with the same letter.
						// Example: "D:\data" and "D:\logs" both match drive D, and only the first
						// is used.
						foreach (OptionValues optValue in sgDiskInfoList) {
							String opt_mount_point = optValue.GetValue("MOUNT_POINT");
							if (!string.IsNullOrEmpty(opt_mount_point)) {
								char opt_drive_letter = opt_mount_point.ToUpper()[0];

								if (read_drive_letter.Equals(opt_drive_letter)) {
									// Rate thresholds are parsed only when RATE CHECK equals
									// "ENABLE". A non-numeric value makes double.Parse throw,
									// which stops this method.
									if (optValue.GetParameter("RATE", "CHECK").Equals("ENABLE")) {
										//Used rate Notice
										notice_check_rate = double.Parse(optValue.GetParameter("RATE", "NOTICE_CHECK"));
										warning_check_rate = double.Parse(optValue.GetParameter("RATE", "WARNING_CHECK"));
									}
									// When SIZE CHECK is not "ENABLE" the loop ends here and the
									// size thresholds stay 0, though any rate thresholds already
									// parsed are kept.
									if (!optValue.GetParameter("SIZE", "CHECK").Equals("ENABLE")) {
										break;
									}

									//Free space Notice
									notice_check_size = ulong.Parse(optValue.GetParameter("SIZE", "NOTICE_CHECK")) * Common.Unit * Common.Unit;
									warning_check_size = ulong.Parse(optValue.GetParameter("SIZE", "WARNING_CHECK")) * Common.Unit * Common.Unit;
									// Ends the search once a matching entry has been fully
									// processed.
									break;
								}
							}
						}
						// ErrorFlag and OldErrorFlag are bit sets. A threshold fires when its bit
						// is set now and was clear before. Example: Old 0 and Error
						// UsedRateNotice|FreeSizeNotice start two events here and below, then one
						// script.
						if((capacityInfo.DiskCapacity.OldErrorFlag & Common.UsedRateNotice) == 0 && (capacityInfo.DiskCapacity.ErrorFlag & Common.UsedRateNotice) == Common.UsedRateNotice){
							//Used rate Notice
							errFlag = true;
							ActionInfo eventInfo = new ActionInfo();
							if ((sgDiskCapacityEventlogReport != null )  && (sgDiskCapacityPractice == "ENABLE")){//エラー発生時に実行しSG未登録の時はWARNING
								eventInfo.IsEventLogger = true;
								eventInfo.SgParameter = sgDiskCapacityEventlogReport;
							}else{
							eventInfo.IsEventLogger = false;
							eventInfo.SgParameter = "WARNING";
							}
							eventInfo.ResourceTag = "DISK_CAPACITY_RATE_NOTICE";
							eventInfo.ErrType = ErrType.filesystem;
	                        eventInfo.DriveLetter = capacityInfo.DriveLetter;
							// The rate threshold goes into SystemRate as a string, and the usage
							// percentage goes into CurrentRate against a MaxSize of 100.
							eventInfo.SystemRate = notice_check_rate.ToString();
							eventInfo.ErrorTime = capacityInfo.DiskCapacity.DiskCapacityRate.NoticeErrorTime;
							eventInfo.CurrentRate = capacityInfo.DiskCapacity.DiskCapacityRate.CurrentRate;
							eventInfo.CurrentSize = 0;
							eventInfo.UpdateCount = capacityInfo.DiskCapacity.DiskCapacityRate.UpdateRateCount;
							eventInfo.MaxSize = 100;
							eventInfo.Processid = 0;
							eventInfo.ProcessName = null;
							eventInfo.CreationDate = null;
							eventInfo.ProcessFullName = null;
							eventInfo.ProcessArgument = null;
							eventInfo.InitSize = 0;
							eventInfo.SRAErrType = "used rate";
							ActionRunEvent(eventInfo, analyzeConfig);
						}
						// The warning bit is tested separately from the notice bit, so a drive
						// that crosses both on one pass gets two rate events.
						if((capacityInfo.DiskCapacity.OldErrorFlag & Common.UsedRateWarning) == 0 && (capacityInfo.DiskCapacity.ErrorFlag & Common.UsedRateWarning) == Common.UsedRateWarning) {
							//Used rate Warning
							errFlag = true;
							ActionInfo eventInfo = new ActionInfo();
							if ((sgDiskCapacityEventlogReport != null )  && (sgDiskCapacityPractice == "ENABLE")){//エラー発生時に実行しSG未登録の時はWARNING
								eventInfo.IsEventLogger = true;
								eventInfo.SgParameter = sgDiskCapacityEventlogReport;
							}else{
							eventInfo.IsEventLogger = false;
							eventInfo.SgParameter = "WARNING";
							}
							eventInfo.ResourceTag = "DISK_CAPACITY_RATE_WARNING";
							eventInfo.ErrType = ErrType.filesystem;
							eventInfo.DriveLetter = capacityInfo.DriveLetter;
							eventInfo.SystemRate = warning_check_rate.ToString();
							eventInfo.ErrorTime = capacityInfo.DiskCapacity.DiskCapacityRate.WarningErrorTime;
							eventInfo.CurrentRate = capacityInfo.DiskCapacity.DiskCapacityRate.CurrentRate;
							eventInfo.CurrentSize = 0;
							eventInfo.UpdateCount = 0;
							eventInfo.MaxSize = 100;
							eventInfo.Processid = 0;
							eventInfo.ProcessName = null;
							eventInfo.CreationDate = null;
							eventInfo.ProcessFullName = null;
							eventInfo.ProcessArgument = null;
							eventInfo.InitSize = 0;
							eventInfo.SRAErrType = "used rate";
							ActionRunEvent(eventInfo, analyzeConfig);
						}
						// The free-space events use bytes: CurrentSize is the stored free size and
						// MaxSize is the disk's total size.
						if((capacityInfo.DiskCapacity.OldErrorFlag & Common.FreeSizeNotice) == 0 && (capacityInfo.DiskCapacity.ErrorFlag & Common.FreeSizeNotice) == Common.FreeSizeNotice) {
							//Free space Notice
							errFlag = true;
							ActionInfo eventInfo = new ActionInfo();
							if ((sgDiskCapacityEventlogReport != null )  && (sgDiskCapacityPractice == "ENABLE")){//エラー発生時に実行しSG未登録の時はWARNING
								eventInfo.IsEventLogger = true;
								eventInfo.SgParameter = sgDiskCapacityEventlogReport;
							}else{
							eventInfo.IsEventLogger = false;
							eventInfo.SgParameter = "WARNING";
							}
							eventInfo.ResourceTag = "DISK_CAPACITY_SIZE_NOTICE";
							eventInfo.ErrType = ErrType.filesystem;
							eventInfo.DriveLetter = capacityInfo.DriveLetter;
							// Holds the scaled size threshold, which is 0 when SIZE CHECK was off
							// or no mount point matched.
							eventInfo.SystemRate = notice_check_size.ToString();
							eventInfo.ErrorTime = capacityInfo.DiskCapacity.DiskCapacitySize.NoticeErrorTime;
							eventInfo.CurrentRate = 0;
							eventInfo.CurrentSize = capacityInfo.DiskCapacity.DiskCapacitySize.CurrentSize;
							eventInfo.UpdateCount = capacityInfo.DiskCapacity.DiskCapacitySize.UpdateSizeCount;
							eventInfo.MaxSize = capacityInfo.DiskCapacity.TotalSize;
							eventInfo.Processid = 0;
							eventInfo.ProcessName = null;
							eventInfo.CreationDate = null;
							eventInfo.ProcessFullName = null;
							eventInfo.ProcessArgument = null;
							eventInfo.InitSize = 0;
							eventInfo.SRAErrType = "free space";
							ActionRunEvent(eventInfo, analyzeConfig);
						}
						// Last of the four bits; any newly set bit has already set errFlag by this
						// point.
						if((capacityInfo.DiskCapacity.OldErrorFlag & Common.FreeSizeWarning) == 0 && (capacityInfo.DiskCapacity.ErrorFlag & Common.FreeSizeWarning) == Common.FreeSizeWarning) {
							//Free size Warning
							errFlag = true;
							ActionInfo eventInfo = new ActionInfo();
							if ((sgDiskCapacityEventlogReport != null )  && (sgDiskCapacityPractice == "ENABLE")){//エラー発生時に実行しSG未登録の時はWARNING
								eventInfo.IsEventLogger = true;
								eventInfo.SgParameter = sgDiskCapacityEventlogReport;
							}else{
							eventInfo.IsEventLogger = false;
							eventInfo.SgParameter = "WARNING";
							}
							eventInfo.ResourceTag = "DISK_CAPACITY_SIZE_WARNING";
							eventInfo.ErrType = ErrType.filesystem;
							eventInfo.DriveLetter = capacityInfo.DriveLetter;
							eventInfo.SystemRate = warning_check_size.ToString();
							eventInfo.ErrorTime = capacityInfo.DiskCapacity.DiskCapacitySize.WarningErrorTime;
							eventInfo.CurrentRate = 0;
							eventInfo.CurrentSize = capacityInfo.DiskCapacity.DiskCapacitySize.CurrentSize;
							eventInfo.UpdateCount = 0;
							eventInfo.MaxSize = capacityInfo.DiskCapacity.TotalSize;
							eventInfo.Processid = 0;
							eventInfo.ProcessName = null;
							eventInfo.CreationDate = null;
							eventInfo.ProcessFullName = null;
							eventInfo.ProcessArgument = null;
							eventInfo.InitSize = 0;
							eventInfo.SRAErrType = "free space";
							ActionRunEvent(eventInfo, analyzeConfig);
						}

						// One script per drive per pass, however many threshold bits rose. No
						// script starts when the bits were already set on the previous pass.
						if(errFlag) {
							// Call Script
							if (sgDiskCapacityPractice == "ENABLE") {
								if (sgDiskCapacityScriptexec != null) {
									// The script receives only the tag, error type and drive
									// letter. It gets no error time or sizes, so it cannot tell
									// which threshold bits fired.
									ActionRunscript(new ActionInfo() {
										SgParameter = sgDiskCapacityScriptexec,
										ResourceTag = "DISK_CAPACITY",
										ErrType = ErrType.filesystem,
										DriveLetter = capacityInfo.DriveLetter,
										ErrorTime = null,
										CurrentSize = 0,
										MaxSize = 0,
										UpdateCount = 0,
										InitSize = 0,
										Processid = 0,
										ProcessName = null,
										CreationDate = null,
										SystemRate = null,
										ProcessFullName = null,
										ProcessArgument = null,
										CurrentRate = 0
									});
								} else {
									LogUtilCLP.Trace(string.Format(Resource.DiskCapacityLeakScriptNull, ErrType.filesystem, capacityInfo.DriveLetter));
								}
							} else {
								LogUtilCLP.Trace(string.Format(Resource.DiskCapacityActionDisable, ErrType.filesystem, capacityInfo.DriveLetter));
							}
						}
					}
				}
			}
		}
	}
}
