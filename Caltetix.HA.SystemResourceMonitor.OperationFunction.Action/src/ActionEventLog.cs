/*
 * Turns one ActionInfo into log output, choosing a path by comparing its ResourceTag against the
 * CommonConstant resource tags in a fixed order. The system-limit, four disk-capacity and fallback
 * process paths each write an Info line to the text log. Unless Common.IsBackGroundByRscType
 * returns true for "sraw" (system and disk) or "psrw" (process), they also write an event log
 * entry with a fixed event id. The disk-leak path instead formats a message and hands it to
 * OutPutEventLog, which picks a text-log level from the action's SgParameter. Both methods trace
 * their start and end in finally blocks.
 */
using System;
using Caltetix.HA.MidBase.Util;
using Caltetix.HA.SystemResourceMonitor.CommonFunction;
namespace Caltetix.HA.SystemResourceMonitor.OperationFunction
{
    /// <summary>
    /// A class which task to issue the event log.
    /// </summary>
    public class ActionEventLog
    {
        /// <summary>
        /// Resource name
        /// </summary>
        private string resourceName;
        /// <summary>
        /// Information of action
        /// </summary>
        public ActionInfo actionInfo;
        /// <summary>
        /// Event log message
        /// </summary>
        private string evelogMsg;
        /// <summary>
        /// Service group action mode
        /// </summary>
        private string sgActionLogLevel;
        /// <summary>
        /// ActionLog Constructor
        /// </summary>
        /// <param name="actionInfo">ActionInfo</param>
        /// <param name="resourceName">Resource name</param>
        public ActionEventLog(ActionInfo actionInfo, string resourceName)
        {
            // Both values are stored as given and read later by EventLog, which does not check
            // them, so ResourceTag and the fields used by the chosen path must be set before
            // EventLog is called.
            this.actionInfo = actionInfo;
            this.resourceName = resourceName;
        }
        /// <summary>
        /// Output the event log.
        /// </summary>
        public void EventLog()
        {
            // This try exists only for its finally. Exceptions are not caught, such as a
            // NullReferenceException when ResourceTag is null, so they reach the caller after the
            // end trace is written.
            try
            {
                LogUtilCLP.Trace(String.Format(Resource.MethodStart, CommonConstant.className_ActionEventLog,
                    CommonConstant.methodName_EventLog));
                // output SRA error to Alert log
                if (actionInfo.ResourceTag.Equals(CommonConstant.resourceTag_SystemLimit))
                {
                    // On the system-limit path the text log gets the resource name and SRA error
                    // type, and the same two values are passed to the event entry below.
                    LogUtilCLP.Info(String.Format(Resource.SystemResourceError, resourceName, actionInfo.SRAErrType));
                    if (!Common.IsBackGroundByRscType("sraw"))
                    {
                        // Written only when the "sraw" check returns false; the text-log line
                        // above is written either way.
                        LogUtilCLP.EventLog(3221245831u, true, resourceName, actionInfo.SRAErrType);
                    }

                }
                else if (actionInfo.ResourceTag.Equals(CommonConstant.resourceTag_DiskResource))
                {
                    // On the disk-leak path SgParameter is read as a log level name, and no event
                    // log entry is written here.
                    sgActionLogLevel = actionInfo.SgParameter;
                    // This message is built from ErrType and DriveLetter, not from SRAErrType as
                    // the other paths are.
                    evelogMsg = String.Format(Resource.DiskLeak, actionInfo.ErrType, actionInfo.DriveLetter);
                    OutPutEventLog(sgActionLogLevel, evelogMsg, actionInfo.IsEventLogger);
                }
                else if (actionInfo.ResourceTag.Equals(CommonConstant.resourceTag_DiskCapacityRateNotice))
                {
                    // The four disk-capacity tags differ only in the state word. The rate and size
                    // notices both pass diskStateNotice, both warnings pass diskStateWarning, and
                    // all four share one message format and one event id.
                    LogUtilCLP.Info(String.Format(Resource.DiskResourceError, resourceName, actionInfo.SRAErrType, CommonConstant.diskStateNotice, actionInfo.DriveLetter));
                    if (!Common.IsBackGroundByRscType("sraw"))
                    {
                        LogUtilCLP.EventLog(3221245832u, true, resourceName, actionInfo.SRAErrType, CommonConstant.diskStateNotice, actionInfo.DriveLetter);
                    }
                }
                else if (actionInfo.ResourceTag.Equals(CommonConstant.resourceTag_DiskCapacityRateWarning))
                {
                    // Same as the rate-notice path but with the warning state word.
                    LogUtilCLP.Info(String.Format(Resource.DiskResourceError, resourceName, actionInfo.SRAErrType, CommonConstant.diskStateWarning, actionInfo.DriveLetter));
                    if (!Common.IsBackGroundByRscType("sraw"))
                    {
                        LogUtilCLP.EventLog(3221245832u, true, resourceName, actionInfo.SRAErrType, CommonConstant.diskStateWarning, actionInfo.DriveLetter);
                    }
                }
                else if (actionInfo.ResourceTag.Equals(CommonConstant.resourceTag_DiskCapacitySizeNotice))
                {
                    LogUtilCLP.Info(String.Format(Resource.DiskResourceError, resourceName, actionInfo.SRAErrType, CommonConstant.diskStateNotice, actionInfo.DriveLetter));
                    if (!Common.IsBackGroundByRscType("sraw"))
                    {
                        LogUtilCLP.EventLog(3221245832u, true, resourceName, actionInfo.SRAErrType, CommonConstant.diskStateNotice, actionInfo.DriveLetter);
                    }
                }
                else if (actionInfo.ResourceTag.Equals(CommonConstant.resourceTag_DiskCapacitySizeWarning))
                {
                    LogUtilCLP.Info(String.Format(Resource.DiskResourceError, resourceName, actionInfo.SRAErrType, CommonConstant.diskStateWarning, actionInfo.DriveLetter));
                    if (!Common.IsBackGroundByRscType("sraw"))
                    {
                        LogUtilCLP.EventLog(3221245832u, true, resourceName, actionInfo.SRAErrType, CommonConstant.diskStateWarning, actionInfo.DriveLetter);
                    }
                }
                // output error to Alert of the process resource
                // output error to Alert of the other resource
                else
                {
                    // Any tag not matched above ends up here, so an unrecognised tag is reported
                    // as a process resource error using Processid and ProcessFullName.
                    LogUtilCLP.Info(String.Format(Resource.ProcessResourceError, resourceName, actionInfo.SRAErrType, actionInfo.Processid, actionInfo.ProcessFullName));
                    // Check back ground 
                    if (!Common.IsBackGroundByRscType("psrw"))
                    {
                        // Because 255 bytes is the limit of the event viewer description,
                        // cut the process path if it exceeds 255 bytes.
                        if (actionInfo.ProcessFullName.Length > 255)
                        {
                            // Paths of 256 or more characters are cut to their first 255. The
                            // limit counts characters, not bytes.
                            LogUtilCLP.EventLog(3221245830u, true, resourceName, actionInfo.SRAErrType, actionInfo.Processid.ToString(), actionInfo.ProcessFullName.Substring(0, 255));
                        }
                        else
                        {
                            // The path is passed whole when it is 255 characters or fewer. A null
                            // ProcessFullName would already have thrown on the Length check above.
                            LogUtilCLP.EventLog(3221245830u, true, resourceName, actionInfo.SRAErrType, actionInfo.Processid.ToString(), actionInfo.ProcessFullName);
                        }
                    }
                }
            }
            finally
            {
                LogUtilCLP.Trace(String.Format(Resource.MethodEnd, CommonConstant.className_ActionEventLog,
                CommonConstant.methodName_EventLog));
            }
        }
       
        /// <summary>
        /// Output the event log(for disk)
        /// </summary>
        /// <param name="eventLogLevel">Information of log</param>
        /// <param name="outputMessage">Output message</param>
        /// <param name="isEventLogger">Information of the event log</param>
        private static void OutPutEventLog(string eventLogLevel, string outputMessage, bool isEventLogger)
        {
            // The switch compares level names exactly and case-sensitively. "INFO" goes to Info,
            // "WARNING" to Warn, and both "ERROR" and "FATAL" go to Error. Anything else,
            // including "info" or null, writes no message.
            try 
            {
                LogUtilCLP.Trace(String.Format(Resource.MethodStart, CommonConstant.className_ActionEventLog, CommonConstant.methodName_OutPutEventLog));
                switch (eventLogLevel)
                {
                    case "INFO":
                        LogUtilCLP.Info(outputMessage);
                        break;

                    case "WARNING":
                        LogUtilCLP.Warn(outputMessage);
                        break;

                    case "ERROR":
                        LogUtilCLP.Error(outputMessage);
                        break;

                    case "FATAL":
                        LogUtilCLP.Error(outputMessage);
                        break;

                    default:
                        break;
                }
            }
            finally
            {
                LogUtilCLP.Trace(String.Format(Resource.MethodEnd, CommonConstant.className_ActionEventLog,CommonConstant.methodName_OutPutEventLog));
            }
        }
        
    }
}
