using System.Collections.Generic;

namespace Caltetix.HA.SystemResourceMonitor.ConfigurationFileFunction
{
    /// <summary>
    /// ignore process class
    /// </summary>
    public class IgnoreProcess : IConfig
    {
        /// <summary>
        /// Names are kept in insertion order, and duplicates are kept as well.
        /// </summary>
        List<string> ignoreProcessNameList;

        /// <summary>
        /// constructor.
        /// </summary>
        public IgnoreProcess()
        {
            ignoreProcessNameList = new List<string>();
        }

        /// <summary>
        /// process name set.
        /// </summary>
        public void SetName(string name)
        {
            // There is no duplicate check, so adding the same name twice stores it twice.
            ignoreProcessNameList.Add(name);
        }

        /// <summary>
        /// get ignore process name list.
        /// </summary>
        /// <returns>ignore process name list.</returns>
        public List<string> GetName()
        {
            // A new list is returned, so callers can add to it or remove from it without changing
            // the stored names.
            return new List<string>(ignoreProcessNameList);
        }
    }
}
