namespace Caltetix.HA.SystemResourceMonitor.OperationFunction
{
    /// <summary>
    /// Constants of the action: class names and method names for the trace, resource tags and
    /// disk states.
    /// </summary>
    public static class CommonConstant
    {
        /// <summary>
        /// Class names
        /// </summary>
        public const string className_ActionEventLog = "ActionEventLog";
        public const string className_ActionProcessKill = "ActionProcessKill";
        public const string className_ActionScript = "ActionScript";
        public const string className_ActionScriptRun = "ActionScriptRun";

        /// <summary>
        /// Method names
        /// </summary>
        public const string methodName_EventLog = "EventLog";
        public const string methodName_OutPutEventLog = "OutPutEventLog";
        public const string methodName_Execute = "Execute";
        public const string methodName_IsExistProcess = "IsExistProcess";
        public const string methodName_IsActiveProcess = "IsActiveProcess";
        public const string methodName_AnalyzeCommandLine = "AnalyzeCommandLine";
        public const string methodName_SeparateScript = "SeparateScript";
        public const string methodName_ScriptRun = "ScriptRun";

        /// <summary>
        /// Resource tags (the values Action sets in ActionInfo.ResourceTag)
        /// </summary>
        public const string resourceTag_SystemLimit = "SYSTEM_LIMIT";
        public const string resourceTag_DiskResource = "DISK_RESOURCE";
        public const string resourceTag_DiskCapacityRateNotice = "DISK_CAPACITY_RATE_NOTICE";
        public const string resourceTag_DiskCapacityRateWarning = "DISK_CAPACITY_RATE_WARNING";
        public const string resourceTag_DiskCapacitySizeNotice = "DISK_CAPACITY_SIZE_NOTICE";
        public const string resourceTag_DiskCapacitySizeWarning = "DISK_CAPACITY_SIZE_WARNING";

        /// <summary>
        /// Disk states
        /// </summary>
        public const string diskStateNotice = "notice";
        public const string diskStateWarning = "warning";
    }
}
