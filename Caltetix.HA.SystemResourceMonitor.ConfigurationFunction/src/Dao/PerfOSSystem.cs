/*
 * Retrieves the system performance row for one collect time by scanning the inherited Enumerate
 * and returning a Clone of the first row whose CollectTime matches.
 */
using System;
using Caltetix.HA.SystemResourceMonitor.ConfigurationFunction;
using Caltetix.HA.SystemResourceMonitor;
using Caltetix.HA.MidBase.Core;

namespace Caltetix.HA.SystemResourceMonitor.ConfigurationFunction.Dao
{
    public class PerfOSSystem : DaoBase<Caltetix.HA.SystemResourceMonitor.ConfigurationFunction.PerfOSSystem>
    {
        //1つのCollectTimeを指定し、PerfOSSystemテーブルから該当するPerfOSSystemクラスを取得する
        public Caltetix.HA.SystemResourceMonitor.ConfigurationFunction.PerfOSSystem Read(string collectTime)
        {
            try
            {
                foreach (Caltetix.HA.SystemResourceMonitor.ConfigurationFunction.PerfOSSystem row in Enumerate())
                {
                    // Duplicates for the same collect time are never reached past the first.
                    // Equals is called on the argument, so a null collectTime throws and comes
                    // back as null.
                    if (!collectTime.Equals(row.CollectTime))
                    {
                        continue;
                    }
                    return row.Clone() as Caltetix.HA.SystemResourceMonitor.ConfigurationFunction.PerfOSSystem;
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
