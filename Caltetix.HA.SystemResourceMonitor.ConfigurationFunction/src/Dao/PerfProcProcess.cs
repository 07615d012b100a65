/*
 * Finds one process performance row by collect time and process id, returning a Clone of the first
 * row that matches both.
 */
using System;
using Caltetix.HA.SystemResourceMonitor.ConfigurationFunction;
using Caltetix.HA.SystemResourceMonitor;
using Caltetix.HA.MidBase.Core;

namespace Caltetix.HA.SystemResourceMonitor.ConfigurationFunction.Dao
{
    public class PerfProcProcess : DaoBase<Caltetix.HA.SystemResourceMonitor.ConfigurationFunction.PerfProcProcess>
    {
        public Caltetix.HA.SystemResourceMonitor.ConfigurationFunction.PerfProcProcess Read(string collectTime, uint idprocess)
        {
            try
            {
                foreach (Caltetix.HA.SystemResourceMonitor.ConfigurationFunction.PerfProcProcess row in Enumerate())
                {
                    // The == comparison on collectTime does not call a method on the argument, so
                    // a null collectTime is compared rather than thrown on. Both conditions must
                    // hold for a row to match.
                    if (collectTime == row.CollectTime && idprocess == row.IDProcess)
                    {
                        return row.Clone() as Caltetix.HA.SystemResourceMonitor.ConfigurationFunction.PerfProcProcess;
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
