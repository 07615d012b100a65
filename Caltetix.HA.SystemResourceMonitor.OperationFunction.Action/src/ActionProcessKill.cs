/*
 * Stops one process described by an ActionInfo after a chain of checks, each of which can end the
 * call early with a log and event entry. Process ids of 8 or below are skipped. Next, the list
 * mode in ConfigurationFile.ActionProcessConfig decides, through IsExistProcess, whether the list
 * permits or forbids the stop. A Win32_Process scan must then find a process whose id, name and
 * creation date all equal the recorded ones, so a reused id is not taken for the original. Only
 * then is the process killed, and after a bounded wait IsActiveProcess rechecks the id and start
 * time to judge success.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Management;
using System.Diagnostics;
using Caltetix.HA.MidBase.Util;
using Caltetix.HA.SystemResourceMonitor.ConfigurationFileFunction;
using Caltetix.HA.SystemResourceMonitor.CommonFunction;

namespace Caltetix.HA.SystemResourceMonitor.OperationFunction
{
    /// <summary>
    /// A class to kill the process.
    /// </summary>
    public class ActionProcessKill
    {
        /// <summary>
        /// Information of action
        /// </summary>
        public ActionInfo actionInfo;

        /// <summary>
        /// Constructor of ActionProcessKill
        /// </summary>
        /// <param name="actionInfo">Information of action</param>
        public ActionProcessKill(ActionInfo actionInfo)
        {
            // Execute reads this ActionInfo throughout. ProcessArgument, ProcessFullName,
            // ProcessName and CreationDate must be non-null for the Length checks and string
            // comparisons below.
            this.actionInfo = actionInfo;
        }
        /// <summary>
        /// Issue a stopping process.
        /// </summary>
        public void Execute()
        {
            // Only a finally follows this try. Failures before the inner try, such as a null field
            // or a WMI error during the scan, reach the caller after the end trace.
            try
            {
                LogUtilCLP.Trace(String.Format(Resource.MethodStart, CommonConstant.className_ActionProcessKill,
                    CommonConstant.methodName_Execute));
                bool chkFlg = false;
                
                // Get process execution path string   
                string s_procFile = "";
                // The argument text is appended with no separator inserted, and an empty
                // ProcessArgument leaves just the full path. This string is used only in messages;
                // IsExistProcess builds its own copy the same way.
                if (actionInfo.ProcessArgument.Length != 0)
                {
                    s_procFile = actionInfo.ProcessFullName + actionInfo.ProcessArgument;
                }
                else
                {
                    s_procFile = actionInfo.ProcessFullName;
                }
                // For example, pid 4 stops here after one trace line, with no event log entry and
                // no list check.
                if (actionInfo.Processid <= 8)
                {
                    LogUtilCLP.Trace(String.Format(Resource.ProcessKillIgnorePid, s_procFile, actionInfo.Processid));
                    //  Can not stop a system process. Pid = {0} is too small.
                    return;
                }

                // Get allow list or deny list
                List<string> procList = ConfigurationFile.ActionProcessConfig.GetName();
                // Processing in case of allow list
                if (ConfigurationFile.ActionProcessConfig.Exclusion == ActionProcessMode.Allow)
                {
                    // In Allow mode, a process is stopped only if IsExistProcess finds it in the
                    // list.
                    if (!this.IsExistProcess(procList, actionInfo.ProcessFullName, actionInfo.ProcessName, actionInfo.ProcessArgument))
                    {
                        // A refused stop is reported to both logs, with the combined path and the
                        // pid as the event arguments.
                        LogUtilCLP.Info(String.Format(Resource.NotExistInAllowList, s_procFile, actionInfo.Processid));
                        // Unable to stop {0}. Process : {1} doesn't exist in process list.
                        LogUtilCLP.EventLog(1073762164u, true, s_procFile, actionInfo.Processid.ToString());

                        return;
                    }
                }

                // Processing in case of deny list
                else if (ConfigurationFile.ActionProcessConfig.Exclusion == ActionProcessMode.Deny)
                {
                    // In Deny mode, a process found in the list is protected. With any other
                    // mode, the list is not checked at all.
                    if (this.IsExistProcess(procList, actionInfo.ProcessFullName, actionInfo.ProcessName, actionInfo.ProcessArgument))
                    {
                        LogUtilCLP.Info(String.Format(Resource.ExistInDenyList, s_procFile, actionInfo.Processid));
                        // Unable to stop {0}. Process : {1} exists in process list.
                        LogUtilCLP.EventLog(1073762165u, true, s_procFile, actionInfo.Processid.ToString());
                        return;
                    }
                }

                chkFlg = false;

                // Every running process is enumerated. The nested using disposes each
                // ManagementObject, including the one that ends the loop through break.
                using (ManagementClass manageProcess = new ManagementClass("Win32_Process"))
                using (ManagementObjectCollection procInstance = manageProcess.GetInstances())
                foreach (ManagementObject p in procInstance)
                using (p)
                {
                    string pid = p["Processid"].ToString();
                    string name = p["Name"].ToString();
                    string time;
                    // When WMI returns no CreationDate, calling ToString on null throws
                    // NullReferenceException and time becomes an empty string. That empty string
                    // matches only if the recorded CreationDate is also empty.
                    try
                    {
                        time = p["CreationDate"].ToString();
                    }
                    catch (NullReferenceException)
                    {
                        time = "";
                    }
                    // All three values must match with ordinal, case-sensitive string equality.
                    // CreationDate has to be in the same string form WMI returns; otherwise no
                    // process ever matches and the action is reported as already stopped.
                    if (actionInfo.Processid.ToString().Equals(pid) && actionInfo.ProcessName.Equals(name) &&
                    actionInfo.CreationDate.Equals(time))
                    {
                        chkFlg = true;
                        break;
                    }
                }
                // No match means the process has ended or its id now belongs to a different
                // process, and both cases are reported as already stopped.
                if (!chkFlg)
                {
                    LogUtilCLP.Info(String.Format(Resource.AlreadyStopped, actionInfo.Processid));
                    // AlreadyStopped
                    LogUtilCLP.EventLog(1073762167u, true, actionInfo.Processid.ToString());

                    return;
                }

                // The stop is announced in both logs before the kill is attempted, so this entry
                // appears even when the kill later fails.
                LogUtilCLP.Info(String.Format(Resource.ProcessStopExecute, s_procFile, actionInfo.Processid));
                // {0}. Process Id[{1}]
                LogUtilCLP.EventLog(1073762166u, true, s_procFile,actionInfo.Processid.ToString());

                try
                {
                    // GetProcessById throws ArgumentException when no process has that id, which
                    // the first catch below reports as already stopped. This happens if the
                    // process exits between the scan and this call.
                    using (Process p = Process.GetProcessById((int)actionInfo.Processid))
                    {
                        // The start time and id are read before Kill so that IsActiveProcess can
                        // tell whether a process found afterwards under this id is the same one.
                        DateTime pStartTime = new DateTime();
                        // Backup the start time of the Process
                        pStartTime = p.StartTime;
                        int backuped_pid = p.Id;
                        // Kill only requests termination. WaitForExit then blocks up to 30000 ms
                        // and returns false if the process has not exited by then.
                        p.Kill();

                        // Timeout is 30 seconds
                        bool stopFlg = p.WaitForExit(30000);

                        // process exited
                        if (stopFlg)
                        {
                            // Success is judged by identity, not by the id alone. A missing id, or
                            // an id held by a process with a different start time, both count as
                            // stopped.
                            if (!IsActiveProcess(backuped_pid, pStartTime))
                            {
                                // The process has been stopped.
                                LogUtilCLP.Warn(String.Format(Resource.StoppingProcess,
                                        s_procFile, actionInfo.Processid, actionInfo.SgParameter));
                                LogUtilCLP.EventLog(2147503982u,
                                    true, s_procFile, actionInfo.Processid.ToString(), actionInfo.SgParameter);

                            }
                            else
                            {
                                // Unable to stop {0}. Process Id [{1}]. ErrType[{2}]
                                LogUtilCLP.Error(String.Format(Resource.CanNotStopProcess,
                                    s_procFile, actionInfo.Processid, actionInfo.SgParameter));
                                // Reached when the wait returned but a process with the same id
                                // and start time is still found.
                                LogUtilCLP.EventLog(2147503981u, true, s_procFile,
                                    actionInfo.Processid.ToString(), actionInfo.SgParameter);
                                LogUtilCLP.Trace(String.Format(Resource.ProcessKiilFailed,
                                s_procFile, actionInfo.Processid, actionInfo.SgParameter));
                            }
                        }
                        else
                        {
                            // Unable to stop {0}. Process Id [{1}]. ErrType[{2}]
                            LogUtilCLP.Error(String.Format(Resource.CanNotStopProcess,
                                s_procFile, actionInfo.Processid, actionInfo.SgParameter));
                            // On timeout the error and event are the same as for a failed recheck;
                            // only the trace line records a timeout instead.
                            LogUtilCLP.EventLog(2147503981u, true, s_procFile,
                                actionInfo.Processid.ToString(), actionInfo.SgParameter);
                            LogUtilCLP.Trace(String.Format(Resource.ProcessKillTimeOut,
                                s_procFile, actionInfo.Processid, actionInfo.SgParameter));
                        }
                    }
                }
                catch (ArgumentException)
                {
                    // Any ArgumentException raised inside the inner try lands here, and it is
                    // reported with the same event id as the earlier already-stopped case.
                    LogUtilCLP.Info(String.Format(Resource.AlreadyStopped, actionInfo.Processid));
                    // Queued process already stopped
                    LogUtilCLP.EventLog(1073762167u, true, actionInfo.Processid.ToString());
                    return;
                }
                catch (Exception e)
                {
                    // Any other failure while looking up, killing, waiting or rechecking is logged
                    // as an error, with its full text in the trace; a Win32Exception when access
                    // to the process is denied is one example.
                    LogUtilCLP.Error(String.Format(Resource.ProcessKillException,
                        s_procFile, actionInfo.Processid, actionInfo.SgParameter));
                    LogUtilCLP.EventLog(3221245781u, true, s_procFile,
                        actionInfo.Processid.ToString(), actionInfo.SgParameter);
                    LogUtilCLP.Trace(e.ToString());
                    return;
                }
            }
            finally
            {
                LogUtilCLP.Trace(String.Format(Resource.MethodEnd, CommonConstant.className_ActionProcessKill,
                CommonConstant.methodName_Execute));

            }
        }

        /// <summary>
        /// Check whether the target process exists in the process list or not.
        /// </summary>
        /// <param name="procList">Process list</param>
        /// <param name="pName">Process name</param> 
        /// <param name="pFullName">Process full path</param>
        /// <param name="pArg">Process argument</param>
        /// <returns>True: Target process exists in the process list / False: Target process doesn't exist in the process list</returns>
        private bool IsExistProcess(List<string> procList, string pFullName, string pName, string pArg)
        {
            // Each list entry is tried against three forms in order: full path plus argument, then
            // full path alone, then process name alone. The first entry equal to any form returns
            // true, and the traced digit shows which form matched.
            LogUtilCLP.Trace(String.Format(Resource.MethodStart, CommonConstant.className_ActionProcessKill,
        CommonConstant.methodName_IsExistProcess));
            string procStr = "";
            // A null pArg throws here. An empty pArg makes procStr equal to pFullName, so the
            // first and second checks become the same.
            if (pArg.Length != 0)
            {
                procStr = pFullName + pArg;
            }
            else
            {
                procStr = pFullName;
            }
            // For example, with the list ["notepad.exe"], full path C:\Windows\notepad.exe and
            // name notepad.exe, the first two checks fail and the third returns true with trace
            // digit 3. An empty list returns false.
            foreach (string p in procList)
            {
                if (p.Equals(procStr))
                {
                    LogUtilCLP.Trace(String.Format(Resource.FoundInProcessList,
                        "1", procStr, p));

                    LogUtilCLP.Trace(String.Format(Resource.MethodEnd, CommonConstant.className_ActionProcessKill,
        CommonConstant.methodName_IsExistProcess + " (true)"));
                    return true;
                }
                else if (p.Equals(pFullName))
                {
                    LogUtilCLP.Trace(String.Format(Resource.FoundInProcessList,
                        "2", pFullName, p));
                    LogUtilCLP.Trace(String.Format(Resource.MethodEnd, CommonConstant.className_ActionProcessKill,
        CommonConstant.methodName_IsExistProcess + " (true)"));
                    return true;
                }
                else if (p.Equals(pName))
                {
                    LogUtilCLP.Trace(String.Format(Resource.FoundInProcessList,
                        "3", pName, p));

                    LogUtilCLP.Trace(String.Format(Resource.MethodEnd, CommonConstant.className_ActionProcessKill,
        CommonConstant.methodName_IsExistProcess + " (true)"));
                    return true;
                }
            }
            LogUtilCLP.Trace(String.Format(Resource.MethodEnd, CommonConstant.className_ActionProcessKill,
        CommonConstant.methodName_IsExistProcess + " (false)"));
            return false;
        }
        /// <summary>
        /// Check whether the target process is active or not.
        /// </summary>
        /// <param name="kPid">Process ID</param>
        /// <param name="kCreationTime">Creation time of the process</param>
        /// <returns>True : Target process is active / False : Target process is inactive</returns>
        private bool IsActiveProcess(int kPid, DateTime kCreationTime)
        {
            // Looks the id up again after the kill. The result is true only when a process with
            // this id exists and its StartTime equals the backed-up value exactly.
            LogUtilCLP.Trace(String.Format(Resource.MethodStart, CommonConstant.className_ActionProcessKill,CommonConstant.methodName_IsActiveProcess));
            try
            {
                using (Process p = Process.GetProcessById(kPid))
                {
                    if (kCreationTime.Equals(p.StartTime))
                    {
                        LogUtilCLP.Trace(String.Format(Resource.MethodEnd,
                            CommonConstant.className_ActionProcessKill, CommonConstant.methodName_IsActiveProcess + " (true)"));
                        return true;
                    }
                    else
                    {
                        LogUtilCLP.Trace(String.Format(Resource.MethodEnd,
                            CommonConstant.className_ActionProcessKill, CommonConstant.methodName_IsActiveProcess + " (false)"));
                        return false;
                    }
                }
            }
            catch (ArgumentException)
            {
                // An id with no process counts as inactive. Other exceptions, such as one from
                // reading StartTime, are not caught here and reach the general catch in Execute.
                LogUtilCLP.Trace(String.Format(Resource.MethodEnd,
                    CommonConstant.className_ActionProcessKill, CommonConstant.methodName_IsActiveProcess + " (false)"));
                return false;
            }
        }
    }
}
