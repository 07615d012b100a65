/*
 * Ties DaoBase to the SystemCpuTimeInfo row type and declares no members, leaving every operation
 * to the base class.
 */
using Caltetix.HA.SystemResourceMonitor.ConfigurationFunction;
using Caltetix.HA.SystemResourceMonitor;
using Caltetix.HA.MidBase.Core;

namespace Caltetix.HA.SystemResourceMonitor.ConfigurationFunction.Dao
{
    public class SystemCpuTimeInfo : DaoBase<Caltetix.HA.SystemResourceMonitor.ConfigurationFunction.SystemCpuTimeInfo>
    {
    }
}
