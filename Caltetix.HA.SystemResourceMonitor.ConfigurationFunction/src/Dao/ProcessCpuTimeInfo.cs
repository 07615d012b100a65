/*
 * Looks up CPU-time rows for a process by id, caption and creation date through a linear scan of
 * the inherited Enumerate, returning a Clone of the first match or null.
 */
using System;
using Caltetix.HA.SystemResourceMonitor.ConfigurationFunction;
using Caltetix.HA.SystemResourceMonitor;
using Caltetix.HA.MidBase.Core;

namespace Caltetix.HA.SystemResourceMonitor.ConfigurationFunction.Dao
{
    public class ProcessCpuTimeInfo : DaoBase<Caltetix.HA.SystemResourceMonitor.ConfigurationFunction.ProcessCpuTimeInfo>
    {
        public Caltetix.HA.SystemResourceMonitor.ConfigurationFunction.ProcessCpuTimeInfo
            Read(uint processId, string Caption, string CreationDate)
        {
            try
            {
                foreach (Caltetix.HA.SystemResourceMonitor.ConfigurationFunction.ProcessCpuTimeInfo row in Enumerate())
                {
                    // No collect time takes part, so the earliest matching row in enumeration
                    // order is returned. Because == is used, a null Caption or CreationDate is
                    // compared rather than thrown on.
                    if (processId.Equals(row.ProcessId) && Caption == row.Caption && CreationDate == row.CreationDate)
                    {
                        return row.Clone() as Caltetix.HA.SystemResourceMonitor.ConfigurationFunction.ProcessCpuTimeInfo;
                    }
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
