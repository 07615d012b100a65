/*
 * Finds the error row recorded for one WMI class name, returning a Clone of the first row whose
 * WmiClassName matches, or null.
 */
using System;
using Caltetix.HA.SystemResourceMonitor.ConfigurationFunction;
using Caltetix.HA.SystemResourceMonitor;
using Caltetix.HA.MidBase.Core;

namespace Caltetix.HA.SystemResourceMonitor.ConfigurationFunction.Dao
{
    public class WMIErr : DaoBase<Caltetix.HA.SystemResourceMonitor.ConfigurationFunction.WMIErr>
    {
        public Caltetix.HA.SystemResourceMonitor.ConfigurationFunction.WMIErr Read(string wmiName)
        {
            try
            {
                foreach (Caltetix.HA.SystemResourceMonitor.ConfigurationFunction.WMIErr row in Enumerate())
                {
                    // A != comparison is used, so a null wmiName does not throw and is simply
                    // compared against each row's WmiClassName.
                    if (wmiName != row.WmiClassName)
                    {
                        continue;
                    }
                    return row.Clone() as Caltetix.HA.SystemResourceMonitor.ConfigurationFunction.WMIErr;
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
