/*
 * Looks up analysis rows by resource name and builds lists of distinct resource names, each by a
 * linear scan over the rows that the inherited Enumerate yields. Every method catches any
 * exception and returns null. For Read, null therefore means either no match or a failed scan. The
 * two list methods return null only on failure and an empty list when no row qualifies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Caltetix.HA.SystemResourceMonitor.ConfigurationFunction;
using Caltetix.HA.SystemResourceMonitor;
using Caltetix.HA.MidBase.Core;

namespace Caltetix.HA.SystemResourceMonitor.ConfigurationFunction.Dao
{
    public class AnalyzeSystemInfo : DaoBase<Caltetix.HA.SystemResourceMonitor.ConfigurationFunction.AnalyzeSystemInfo>
    {

        /// <summary>
        /// Returns the first row in enumeration order whose ResourceName equals resourceName, as
        /// the result of Clone cast with as, which yields null if Clone returns another type. A row
        /// with a null ResourceName throws on Equals, and the catch turns that into null.
        /// </summary>
        public Caltetix.HA.SystemResourceMonitor.ConfigurationFunction.AnalyzeSystemInfo Read(string resourceName)
        {
            try
            {
                foreach (Caltetix.HA.SystemResourceMonitor.ConfigurationFunction.AnalyzeSystemInfo row in Enumerate())
                {
                    if (!row.ResourceName.Equals(resourceName))
                    {
                        continue;
                    }
                    return row.Clone() as Caltetix.HA.SystemResourceMonitor.ConfigurationFunction.AnalyzeSystemInfo;
                }
                return null;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        public List<string> GetResourceList()
        {
            List<string> outList = new List<string>();
            try
            {
                foreach (Caltetix.HA.SystemResourceMonitor.ConfigurationFunction.AnalyzeSystemInfo row in Enumerate())
                {
                    // Contains keeps first-seen order and drops repeats, so rows named A, B, A
                    // give [A, B]; the check scans the growing list once per row.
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

        /// <summary>
        /// 異常情報のあるリソースのリストを取得する
        /// </summary>
        /// <returns>リソースのリスト</returns>
        public List<string> GetErrorResourceList()
        {
            List<string> outList = new List<string>();
            try
            {
                foreach (Caltetix.HA.SystemResourceMonitor.ConfigurationFunction.AnalyzeSystemInfo row in Enumerate())
                {
                    // Only rows whose isError returns true are collected, with the same first-seen
                    // de-duplication, so error rows for A, B, A give [A, B].
                    if (row.isError() && !outList.Contains(row.ResourceName))
                    {
                        outList.Add(row.ResourceName);
                    }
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
