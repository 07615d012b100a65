/*
 * Ties DaoBase to the PerfOSCache row type and declares no members, leaving every operation to the
 * base class.
 */
using Caltetix.HA.SystemResourceMonitor.ConfigurationFunction;
using Caltetix.HA.SystemResourceMonitor;
using Caltetix.HA.MidBase.Core;

namespace Caltetix.HA.SystemResourceMonitor.ConfigurationFunction.Dao
{
    public class PerfOSCache : DaoBase<Caltetix.HA.SystemResourceMonitor.ConfigurationFunction.PerfOSCache>
    {
    }
}
