/*
 * Finds one disk row by the pair of collect time and drive letter, scanning the inherited
 * Enumerate in order and returning a Clone of the first match.
 */
using System;
using Caltetix.HA.SystemResourceMonitor.ConfigurationFunction;
using Caltetix.HA.SystemResourceMonitor;
using Caltetix.HA.MidBase.Core;

namespace Caltetix.HA.SystemResourceMonitor.ConfigurationFunction.Dao
{
    public class Disk : DaoBase<Caltetix.HA.SystemResourceMonitor.ConfigurationFunction.Disk>
    {
        public Caltetix.HA.SystemResourceMonitor.ConfigurationFunction.Disk Read(string collectTime, string driveLetter)
        {
            try
            {
                foreach (Caltetix.HA.SystemResourceMonitor.ConfigurationFunction.Disk row in Enumerate())
                {
                    // Both keys must match. A null collectTime or driveLetter makes Equals throw,
                    // and the catch then returns null, just as when no row matches.
                    if (!collectTime.Equals(row.CollectTime) || !driveLetter.Equals(row.DriveLetter))
                    {
                        continue;
                    }
                    return row.Clone() as Caltetix.HA.SystemResourceMonitor.ConfigurationFunction.Disk;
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
