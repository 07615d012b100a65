namespace Caltetix.HA.SystemResourceMonitor.CommonFunction
{
    /// <summary>
    /// XMLモード
    /// </summary>
    public enum XMLMode
    {
        /// <summary>
        /// 読み込みモード
        /// </summary>
        Read,

        /// <summary>
        /// 書き込みモード
        /// </summary>
        Write
    }
}
