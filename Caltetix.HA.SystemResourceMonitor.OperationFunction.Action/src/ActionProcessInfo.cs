using Caltetix.HA.SystemResourceMonitor.CommonFunction;
namespace Caltetix.HA.SystemResourceMonitor.OperationFunction
{
    /// <summary>
    /// Class which process information.
    /// </summary>
    public class ActionProcessInfo
    {
        /// <summary>
        /// Log level of output
        /// </summary>
        public string LogLevel { get; set; }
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
        /// Time of detection
        /// </summary>
        public string ErrorTime { get; set; }
        /// <summary>
        /// Threshold
        /// </summary>
        public ulong MaxSize { get; set; }
    }
}
