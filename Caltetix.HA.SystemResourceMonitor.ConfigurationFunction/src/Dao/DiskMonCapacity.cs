/*
 * Fetches a single disk-capacity row keyed by collect time plus drive letter through a linear scan
 * of the inherited Enumerate, returning a Clone of the first hit.
 */
using System;
using Caltetix.HA.SystemResourceMonitor.ConfigurationFunction;
using Caltetix.HA.SystemResourceMonitor;
using Caltetix.HA.MidBase.Core;

namespace Caltetix.HA.SystemResourceMonitor.ConfigurationFunction.Dao
{
    public class DiskMonCapacity : DaoBase<Caltetix.HA.SystemResourceMonitor.ConfigurationFunction.DiskMonCapacity>
    {
        public Caltetix.HA.SystemResourceMonitor.ConfigurationFunction.DiskMonCapacity Read(string collectTime, string driveLetter)
        {
            try
            {
                foreach (Caltetix.HA.SystemResourceMonitor.ConfigurationFunction.DiskMonCapacity row in Enumerate())
                {
                    // Equals is called on the arguments, so passing null for either one throws.
                    // The catch converts that failure, like a miss, into a null return.
                    if (!collectTime.Equals(row.CollectTime) || !driveLetter.Equals(row.DriveLetter))
                    {
                        continue;
                    }
                    return row.Clone() as Caltetix.HA.SystemResourceMonitor.ConfigurationFunction.DiskMonCapacity;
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
