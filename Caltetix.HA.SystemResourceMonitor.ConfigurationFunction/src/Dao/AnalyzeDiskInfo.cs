/*
 * Finds the stored disk analysis record for one drive letter by scanning DaoBase.Enumerate, and
 * returns a Clone of the first match. The comparison is ordinal and case-sensitive, and an
 * exception ends in null just like a missing drive, so callers cannot tell the two apart.
 */
using System;
using Caltetix.HA.SystemResourceMonitor.ConfigurationFunction;
using Caltetix.HA.SystemResourceMonitor;
using Caltetix.HA.MidBase.Core;

namespace Caltetix.HA.SystemResourceMonitor.ConfigurationFunction.Dao
{
    /// <summary>
    /// ドライブフラグメンテーション情報(AnalyzeDiskInfo)の検索クラスです。
    /// </summary>
    public class AnalyzeDiskInfo : DaoBase<Caltetix.HA.SystemResourceMonitor.ConfigurationFunction.AnalyzeDiskInfo>
    {
        /// <summary>
        /// ドライブレターが一致するレコードのコピーを返します。該当なし、または例外時はnullを返します。
        /// </summary>
        public Caltetix.HA.SystemResourceMonitor.ConfigurationFunction.AnalyzeDiskInfo Read(string driveLetter)
        {
            try
            {
                foreach (Caltetix.HA.SystemResourceMonitor.ConfigurationFunction.AnalyzeDiskInfo row in Enumerate())
                {
                    if (driveLetter == row.DriveLetter)
                    {
                        return row.Clone() as Caltetix.HA.SystemResourceMonitor.ConfigurationFunction.AnalyzeDiskInfo;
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
