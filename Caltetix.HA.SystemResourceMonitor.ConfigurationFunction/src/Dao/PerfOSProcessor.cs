/*
 * Looks up a processor performance row by its Name through a linear scan of the inherited
 * Enumerate, returning a Clone of the first match.
 */
using System;
using Caltetix.HA.SystemResourceMonitor.ConfigurationFunction;
using Caltetix.HA.SystemResourceMonitor;
using Caltetix.HA.MidBase.Core;

namespace Caltetix.HA.SystemResourceMonitor.ConfigurationFunction.Dao
{
    public class PerfOSProcessor : DaoBase<Caltetix.HA.SystemResourceMonitor.ConfigurationFunction.PerfOSProcessor>
    {
        /// <summary>
        /// Nameから該当するレコードを返す
        /// 
        /// </summary>
        /// <param name="name">取得名称</param>
        /// <returns>指定名称の情報が取得できた場合は取得できたレコードを、取得できなかった場合はNULLを返す</returns>
        public Caltetix.HA.SystemResourceMonitor.ConfigurationFunction.PerfOSProcessor Read(string name)
        {
            try
            {
                foreach (Caltetix.HA.SystemResourceMonitor.ConfigurationFunction.PerfOSProcessor row in Enumerate())
                {
                    // Only Name is compared, not collect time, so when rows from several
                    // collections share a name, the first in enumeration order wins. A null name
                    // throws here, and the catch turns that into a null return.
                    if (!name.Equals(row.Name))
                    {
                        continue;
                    }
                    return row.Clone() as Caltetix.HA.SystemResourceMonitor.ConfigurationFunction.PerfOSProcessor;
                }
                return null;
            }
            catch (Exception ex)
            {
                return null;
            }
        }
    }
}
