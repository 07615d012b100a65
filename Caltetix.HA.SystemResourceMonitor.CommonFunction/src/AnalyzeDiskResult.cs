namespace Caltetix.HA.SystemResourceMonitor.CommonFunction
{
    /// <summary>
    /// Holds a drive name together with the resource it was analyzed under. Both values are set
    /// only by the constructor and never change afterwards.
    /// </summary>
    public class AnalyzeDiskResult
    {
        /// <summary>
        /// ドライブ名
        /// </summary>
        public string DriveLetter { get; private set; }

        /// <summary>
        /// カレントリソース名
        /// </summary>
        public string ResourceName { get; private set; }


        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="driveLetter">ドライブ名</param>
        /// <param name="resourceName">カレントリソース名</param>
        public AnalyzeDiskResult(string driveLetter, string resourceName)
        {
            DriveLetter = driveLetter;
            ResourceName = resourceName;
        }
    }
}
