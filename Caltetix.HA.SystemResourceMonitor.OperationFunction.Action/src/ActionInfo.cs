using Caltetix.HA.SystemResourceMonitor.CommonFunction;
namespace Caltetix.HA.SystemResourceMonitor.OperationFunction
{
    /// <summary>
    /// Class which process information.
    /// </summary>
    public class ActionInfo
    {
        /// <summary>
        /// Resource tag
        /// </summary>
        public string ResourceTag { get; set; }
        /// <summary>
        /// Service group action setting
        /// </summary>
        public string SgParameter { get; set; }
        /// <summary>
        /// System
        /// </summary>
        public string SystemRate { get; set; }
        /// <summary>
        /// Error type
        /// </summary>
        public ErrType ErrType { get; set; }
        /// <summary>
        /// Process ID
        /// </summary>
        public uint Processid { get; set; }
        /// <summary>
        /// Name of process execution
        /// </summary>
        public string ProcessName { get; set; }
        /// <summary>
        /// Time of process generation
        /// </summary>
        public string CreationDate { get; set; }
        /// <summary>
        /// Time of detection
        /// </summary>
        public string ErrorTime { get; set; }
        /// <summary>
        /// Current
        /// </summary>
        public ulong CurrentSize { get; set; }
        /// <summary>
        /// InitSize
        /// </summary>
        public ulong InitSize { get; set; }
        /// <summary>
        /// MaxSize
        /// </summary>
        public ulong MaxSize { get; set; }
        /// <summary>
        /// UpdateCount
        /// </summary>
        public uint UpdateCount { get; set; }  
        /// <summary>
        /// Full path of process
        /// </summary>
        public string ProcessFullName { get; set; }        
        /// <summary>
        /// Startup option of process
        /// </summary>
        public string ProcessArgument { get; set; }
        /// <summary>
        /// Event log
        /// </summary>
        public bool IsEventLogger { get; set; }
        /// <summary>
        /// Drive letter
        /// </summary>
        public string DriveLetter { get; set; }
        /// <summary>
        /// Usage
        /// </summary>
        public double CurrentRate { get; set; }
        /// <summary>
        /// SRA error type
        /// </summary>
        public string SRAErrType { get; set; }
    }
}
