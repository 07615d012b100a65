/*
 * Lookup queries over the stored process analysis records, scanning DaoBase.Enumerate on each
 * call. Read needs all four keys to match and hands back a Clone of the first hit.
 * ReadByResourceName returns every record of one resource as it is enumerated. Both swallow any
 * exception and return null.
 */
using System;
using System.Collections.Generic;
using Caltetix.HA.SystemResourceMonitor.ConfigurationFunction;
using Caltetix.HA.SystemResourceMonitor;
using Caltetix.HA.MidBase.Core;

namespace Caltetix.HA.SystemResourceMonitor.ConfigurationFunction.Dao
{
    /// <summary>
    /// 解析中のプロセス情報(AnalyzeProcessInfo)の検索クラスです。
    /// </summary>
    public class AnalyzeProcessInfo : DaoBase<Caltetix.HA.SystemResourceMonitor.ConfigurationFunction.AnalyzeProcessInfo>
    {
        /// <summary>
        /// プロセスID、プロセス名、起動日時、リソース名が一致するレコードのコピーを返します。
        /// 該当なし、または例外時はnullを返します。
        /// </summary>
        public Caltetix.HA.SystemResourceMonitor.ConfigurationFunction.AnalyzeProcessInfo Read(uint processId, string processName, string creationDate, string resourceName)
        {
            try
            {
                foreach (Caltetix.HA.SystemResourceMonitor.ConfigurationFunction.AnalyzeProcessInfo row in Enumerate())
                {
                    // Matching on the creation date as well as the ID means a record is not found
                    // when its process ID is reused by a later process with a different creation
                    // date; the date is compared as exact text, so both sides must use the same
                    // format.
                    if (processId == row.Processid && processName == row.ProcessName && creationDate == row.CreationDate && resourceName == row.ResourceName)
                    {
                        return row.Clone() as Caltetix.HA.SystemResourceMonitor.ConfigurationFunction.AnalyzeProcessInfo;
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
        public List<Caltetix.HA.SystemResourceMonitor.ConfigurationFunction.AnalyzeProcessInfo> ReadByResourceName(string resourceName)
        {
            List<Caltetix.HA.SystemResourceMonitor.ConfigurationFunction.AnalyzeProcessInfo> outList = new List<Caltetix.HA.SystemResourceMonitor.ConfigurationFunction.AnalyzeProcessInfo>();
            try
            {
                foreach (Caltetix.HA.SystemResourceMonitor.ConfigurationFunction.AnalyzeProcessInfo row in Enumerate())
                {
                    if (resourceName == row.ResourceName)
                    {
                        // No Clone here, unlike Read; an empty list means no match, while null
                        // means the scan threw.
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
    }
}
