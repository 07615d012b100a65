/*
 * Finds process rows by two different key sets. Each lookup scans the inherited Enumerate and
 * returns a Clone of the first match, or null on a miss or any exception.
 */
using System;
using Caltetix.HA.SystemResourceMonitor.ConfigurationFunction;
using Caltetix.HA.SystemResourceMonitor;
using Caltetix.HA.MidBase.Core;

namespace Caltetix.HA.SystemResourceMonitor.ConfigurationFunction.Dao
{
    public class Process : DaoBase<Caltetix.HA.SystemResourceMonitor.ConfigurationFunction.Process>
    {
        /// <summary>
        /// Matches collect time, process id and creation date together. CreationDate.Equals is
        /// called on the argument, so a null CreationDate throws and ends in the catch as null.
        /// </summary>
        public Caltetix.HA.SystemResourceMonitor.ConfigurationFunction.Process Read(string collectTime, uint idProcess, string CreationDate)
        {
            try
            {
                foreach (Caltetix.HA.SystemResourceMonitor.ConfigurationFunction.Process row in Enumerate())
                {
                    if (collectTime == row.CollectTime && idProcess.Equals(row.ProcessId) && CreationDate.Equals(row.CreationDate))
                    {
                        return row.Clone() as Caltetix.HA.SystemResourceMonitor.ConfigurationFunction.Process;
                    }
                }
                return null;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Ignores collect time, so when the same process appears in several collections, the first
        /// row in enumeration order is returned. Pairing the id with creation date and caption
        /// keeps apart two rows that share an id but differ in creation date.
        /// </summary>
        public Caltetix.HA.SystemResourceMonitor.ConfigurationFunction.Process Read(uint idProcess, string Caption, string CreationDate)
        {
            try
            {
                foreach (Caltetix.HA.SystemResourceMonitor.ConfigurationFunction.Process row in Enumerate())
                {
                    if (idProcess.Equals(row.ProcessId) && CreationDate == row.CreationDate && Caption == row.Caption)
                    {
                        return row.Clone() as Caltetix.HA.SystemResourceMonitor.ConfigurationFunction.Process;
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
