/*
 * Retrieves the OS row for one collect time by walking the inherited Enumerate and returning a
 * Clone of the first row whose CollectTime matches.
 */
using System;
using Caltetix.HA.SystemResourceMonitor.ConfigurationFunction;
using Caltetix.HA.SystemResourceMonitor;
using Caltetix.HA.MidBase.Core;

namespace Caltetix.HA.SystemResourceMonitor.ConfigurationFunction.Dao
{
    public class OSystem : DaoBase<Caltetix.HA.SystemResourceMonitor.ConfigurationFunction.OSystem>
    {
        //1つのCollectTimeを指定し、OSystemテーブルから該当するOSystemクラスを取得する
        public Caltetix.HA.SystemResourceMonitor.ConfigurationFunction.OSystem Read(string collectTime)
        {
            try
            {
                foreach (Caltetix.HA.SystemResourceMonitor.ConfigurationFunction.OSystem row in Enumerate())
                {
                    // When several rows share a collect time, only the earliest in enumeration
                    // order is ever returned. A null collectTime throws here and ends as null.
                    if (!collectTime.Equals(row.CollectTime))
                    {
                        continue;
                    }
                    return row.Clone() as Caltetix.HA.SystemResourceMonitor.ConfigurationFunction.OSystem;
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
