/*
 * Lookup queries over the stored disk-capacity analysis records, each one a linear scan of
 * DaoBase.Enumerate using ordinal string comparisons. Read picks a single record by drive letter
 * and resource name and returns a Clone of it. ReadByResourceName gathers every record of one
 * resource, and GetResourceList reduces the records to distinct resource names. Each method
 * catches any exception and returns null, so a caller must treat null as either no match or a
 * failure.
 */
using System;
using System.Collections.Generic;
using Caltetix.HA.SystemResourceMonitor.ConfigurationFunction;
using Caltetix.HA.SystemResourceMonitor;
using Caltetix.HA.MidBase.Core;

namespace Caltetix.HA.SystemResourceMonitor.ConfigurationFunction.Dao
{
    /// <summary>
    /// ドライブ容量情報(AnalyzeDiskCapacityInfo)の検索クラスです。
    /// </summary>
    public class AnalyzeDiskCapacityInfo : DaoBase<Caltetix.HA.SystemResourceMonitor.ConfigurationFunction.AnalyzeDiskCapacityInfo>
    {
        /// <summary>
        /// ドライブレターとリソース名が一致するレコードのコピーを返します。該当なし、または例外時はnullを返します。
        /// </summary>
        public Caltetix.HA.SystemResourceMonitor.ConfigurationFunction.AnalyzeDiskCapacityInfo Read(string driveLetter, string resourceName)
        {
            try
            {
                foreach (Caltetix.HA.SystemResourceMonitor.ConfigurationFunction.AnalyzeDiskCapacityInfo row in Enumerate())
                {
                    // String == is ordinal and case-sensitive, so a record for "C:\" does not
                    // match "c:\"; if several records share the pair, the first one enumerated
                    // wins.
                    if (driveLetter == row.DriveLetter && resourceName == row.ResourceName)
                    {
                        return row.Clone() as Caltetix.HA.SystemResourceMonitor.ConfigurationFunction.AnalyzeDiskCapacityInfo;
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
        /// リソース名が一致するレコードをすべて返します。例外時はnullを返します。
        /// </summary>
        public List<Caltetix.HA.SystemResourceMonitor.ConfigurationFunction.AnalyzeDiskCapacityInfo> ReadByResourceName(string resourceName)
        {
            List<Caltetix.HA.SystemResourceMonitor.ConfigurationFunction.AnalyzeDiskCapacityInfo> outList = new List<Caltetix.HA.SystemResourceMonitor.ConfigurationFunction.AnalyzeDiskCapacityInfo>();
            try
            {
                foreach (Caltetix.HA.SystemResourceMonitor.ConfigurationFunction.AnalyzeDiskCapacityInfo row in Enumerate())
                {
                    if (resourceName == row.ResourceName)
                    {
                        // Rows are added as Enumerate yields them, without the Clone that Read
                        // applies; no match gives an empty list, while an exception discards the
                        // partial list and gives null.
                        outList.Add(row);
                    }
                }
                return outList;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// リソース名を初出順に重複なく返します。例外時はnullを返します。
        /// </summary>
        public List<string> GetResourceList()
        {
            List<string> outList = new List<string>();
            try
            {
                foreach (Caltetix.HA.SystemResourceMonitor.ConfigurationFunction.AnalyzeDiskCapacityInfo row in Enumerate())
                {
                    // Contains scans the list, so each row costs a pass over the names found so
                    // far; a null ResourceName is kept once, like any other name.
                    if (outList.Contains(row.ResourceName))
                    {
                        continue;
                    }
                    outList.Add(row.ResourceName);
                }
                return outList;
            }
            catch (Exception ex)
            {
                return null;
            }
        }
    }
}
