/*
 * Lists the machine's removable and local-disk volumes through the WMI Win32_Volume class and
 * returns one string dictionary per volume. The method copies every WMI property as text and runs
 * DefragAnalysis on each kept volume, merging that call's output properties into the same
 * dictionary. It keeps no state between calls. The whole list is replaced by null if any exception
 * is raised.
 */
using System.Collections.Generic;
using System;
using System.Management;
using Caltetix.HA.MidBase.Util;

namespace Caltetix.HA.SystemResourceMonitor.CollectDiskFunction
{
    ///<summary>
    ///ディスク情報を返却するクラス
    ///</summary>
    public class CollectDisk
    {
        ///<summary>
        ///DefragAnalysisの戻り値：ファイルシステムが未サポート。<br/>
        ///この場合はDefragStatusをtrueとしてディスク情報を返却する。
        ///</summary>
        private const uint DEFRAG_RESULT_FILESYSTEM_NOT_SUPPORTED = 2;

        ///<summary>
        ///ローカルのドライブ情報を取得する。
        ///リムーバブルディスクおよびローカルディスクのディスク情報のみを取得する。
        ///</summary>
        ///<returns>ディスク情報(WMIObjでクエリした位が未加工を全部のせる)をのせたMapのList</returns>
        public static List<Dictionary<string, string>> GetDiskInfo()
        {
            LogUtilCLP.Trace(String.Format(Resource.MethodStart, "GetDiskInfo"));

            // The "." host means the query runs against the local machine's cimv2 namespace.
            const string wmiScope = "\\\\.\\root\\cimv2";
            const string wmiQuery = "SELECT * FROM Win32_Volume";
            
            // Shared by every DefragAnalysis call below. InvokeMethod writes the method's out
            // parameters into this array, so slot 1 receives the analysis result object.
            object[] argsList = new Object[2];

            List<Dictionary<string, string>> diskFullInfoDictList =
            new List<Dictionary<string, string>>();

            try
            {
                //OSからディスク情報を取得する
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(wmiScope, wmiQuery))
                using (ManagementObjectCollection volumes = searcher.Get())
                foreach (ManagementObject mo in volumes)
                using (mo)
                {
                    PropertyData driveTypeProp = mo.Properties["DriveType"];
                    // A volume whose DriveType is null is not filtered out and still gets queried
                    // and returned.
                    if (driveTypeProp.Value != null)
                    {
                        // A non-numeric value makes int.Parse throw, which sends the whole call to
                        // the catch block and returns null.
                        int driveTypeValue = int.Parse(driveTypeProp.Value.ToString());
                        // リムーバブルディスク、ローカルディスクか？
                        if (driveTypeValue < 2 ||
                            driveTypeValue > 3)
                        {
                            // Only DriveType 2 (removable) and 3 (local disk) pass. A CD-ROM
                            // volume, for example, has type 5 and is skipped.
                            continue;
                        }
                    }

                    // 各ディスクごとの情報を入れるデータ構造
                    Dictionary<string, string> diskInfo = new Dictionary<string, string>();

                    // ディスク プロパティのデータを格納
                    foreach (PropertyData pd in mo.Properties)
                    {
                        // nullは空文字に変換する
                        if (pd.Value != null)
                        {
                            // Keys are WMI property names. A null value becomes an empty string,
                            // so every property has a non-null entry.
                            diskInfo[pd.Name] = pd.Value.ToString();
                        }
                        else
                        {
                            diskInfo[pd.Name] = "";
                        }
                    }

                    // デフラグ状態を取得
                    uint defragAnalysisRet = (uint)mo.InvokeMethod("DefragAnalysis", argsList);
                    // A return value of 0 means the analysis succeeded and argsList holds its
                    // output.
                    if (defragAnalysisRet == 0)
                    {
                        // デフラグ分析の結果を取得する
                        ManagementBaseObject outParams = argsList[1] as ManagementBaseObject;
                        if (outParams != null)
                        {
                            // ディスク デフラグ分析の結果情報を格納
                            foreach (PropertyData pd in outParams.Properties)
                            {
                                if (pd.Value != null)
                                {
                                    // Analysis properties are written after the volume properties,
                                    // so any name present in both ends up with the analysis value.
                                    diskInfo[pd.Name] = pd.Value.ToString();
                                }
                                else
                                {
                                    diskInfo[pd.Name] = "";
                                }
                            }
                        }
                    }
                    else
                    {
                        // デフラグ状態取得失敗
                        LogUtilCLP.Trace(String.Format(Resource.ErrorDefragAnalysis, diskInfo["DriveLetter"], defragAnalysisRet));
                        // Only an unsupported file system (code 2) keeps the volume, and it is
                        // marked as not needing defragmentation. Any other failure code drops the
                        // volume from the result.
                        if (defragAnalysisRet != DEFRAG_RESULT_FILESYSTEM_NOT_SUPPORTED)
                        {
                            continue;
                        }
                        diskInfo["DefragStatus"] = "true";
                    }

                    // A volume reaches the list only if its analysis succeeded or its file system
                    // is unsupported.
                    diskFullInfoDictList.Add(diskInfo);
                }

                return diskFullInfoDictList;
            }
            catch (Exception ex)
            {
                LogUtilCLP.Trace(String.Format(Resource.ExceptionOccured), ex);
                // Callers get null rather than a partial list, so they must check for null before
                // using the result.
                return null;
            }
            finally
            {
                // Runs on both the success and the exception path, so every start trace has a
                // matching end trace.
                LogUtilCLP.Trace(String.Format(Resource.MethodEnd, "GetDiskInfo"));
            }
        }
    }
}
