/*
 * Refills the disk-capacity table with one row per drive that DriveInfo.GetDrives reports, each
 * built from a string dictionary passed to DiskMonCapacity's constructor; a drive's readiness
 * decides which keys that dictionary carries.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Caltetix.HA.MidBase.Provider;
using Caltetix.HA.SystemResourceMonitor.ConfigurationFunction;
using Dao = Caltetix.HA.SystemResourceMonitor.ConfigurationFunction.Dao;

namespace Caltetix.HA.SystemResourceMonitor.OperationFunction
{
    public class DiskCollect : OperationBase, IDiskCollect
    {
        /// <summary>
        /// ディスク容量の収集：DiskMonCapacity を空にして、ローカルのドライブ情報で詰め直す。
        /// </summary>
        protected override void Worker()
        {
            // One timestamp covers the whole pass, so every drive row of a run shares the same
            // CollectTime.
            string cTime = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss");
            Dao.DiskMonCapacity daoDiskMonCapacity = new Dao.DiskMonCapacity();
            // Truncate runs first so the table holds only this pass, and a drive that has
            // disappeared leaves no stale row.
            daoDiskMonCapacity.Truncate();

            foreach (DriveInfo drive in DriveInfo.GetDrives())
            {
                Dictionary<string, string> obj = new Dictionary<string, string>();
                obj["DriveLetter"] = drive.Name;
                obj["DriveType"] = drive.DriveType.ToString();
                // Status holds "True" or "False" from bool.ToString; DriveType holds the enum
                // name, such as "Fixed".
                obj["Status"] = drive.IsReady.ToString();
                // 準備ができていないドライブは書式・容量を取得できない（IOException）
                if (drive.IsReady)
                {
                    obj["DriveFormat"] = drive.DriveFormat;
                    obj["AvailableFreeSpace"] = drive.AvailableFreeSpace.ToString();
                    obj["TotalFreeSpace"] = drive.TotalFreeSpace.ToString();
                    obj["TotalSize"] = drive.TotalSize.ToString();
                }
                daoDiskMonCapacity.Create(new DiskMonCapacity(obj, cTime));
            }
        }
    }
}
