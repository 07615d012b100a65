/*
 * Static helpers shared across the monitor: finding the install directory, starting a hidden
 * command, caching the OS caption and host name from the first Win32_OperatingSystem WMI row, and
 * a process-wide table from monitor name to resource type and background flag. AddBackGround
 * registers a monitor, BackGroundOn and BackGroundOff flip its flag, and the IsBackGround queries
 * read it. Only registered monitors can be switched; any name that was never registered reads as
 * background.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.Windows.Forms;
using Caltetix.HA.MidBase.Util;
using Caltetix.HA.MidBase.Core;

using Caltetix.HA.SystemResourceMonitor.WmiWrapper;

namespace Caltetix.HA.SystemResourceMonitor.CommonFunction
{
	/// <summary>
	/// Common class
	/// </summary>
	public class Common
	{
		#region //-------------------------------修正禁止-------------------------------
		#region コアコードクラスで実装部を変更しない定数を列挙する
		#region サイズ関連
		/// <summary>
		/// 単位
		/// </summary>
		public const ulong Unit = 1024;
		#endregion

		#region 閾値種別フラグ用定数
		/// <summary>
		/// 正常時
		/// </summary>
		public const uint NormallyState = 0;
		/// <summary>
		/// 使用率通知
		/// </summary>
		public const uint UsedRateNotice = 1;
		/// <summary>
		/// 使用率警告
		/// </summary>
		public const uint UsedRateWarning = 2;
		/// <summary>
		/// 空き容量通知
		/// </summary>
		public const uint FreeSizeNotice = 4;
		/// <summary>
		/// 空き容量警告
		/// </summary>
		public const uint FreeSizeWarning = 8;
		#endregion

		#region CLP実行時のパラメータに使用する定数
		/// <summary>
		/// SRA実行時のパラメータ引数
		/// </summary>
		public const string CLP_TYPE_SRA = "sra";
        /// <summary>
        /// メモリリークモニタのSRA/SRAW実行時のパラメータ引数
        /// </summary>
        public const string CLP_TYPE_MON_SRAW = "sraw";
        /// <summary>
        /// ファイルリークモニタのSRA/SRAW実行時のパラメータ引数
        /// </summary>
        public const string CLP_TYPE_MON_PSRW = "psrw";
		/// <summary>
		/// ディスク容量モニタのSRA/SRAW実行時のパラメータ引数
		/// </summary>
		public const string CLP_TYPE_MON_DVW = "sraw";
		#endregion
		#endregion

		#region コアコードクラスで拡張しない部分を実装する
		/// <summary>
		/// インストールパスの取得
		/// </summary>
		/// <returns>インストールパス</returns>
		public static string GetInstallPath()
		{
			string BINDIR = System.IO.Path.DirectorySeparatorChar + "bin";
			//フルパス化したときにファイル名がついてくるケースがある。
			string cmdpath = Application.StartupPath;
			LogUtilCLP.Trace("StartupPath = " + cmdpath);
			// Removes the last "\bin" segment from the startup path, e.g. C:\App\bin becomes
			// C:\App. A path without such a segment gives LastIndexOf -1, and Remove then throws
			// ArgumentOutOfRangeException.
			cmdpath = cmdpath.Remove(cmdpath.LastIndexOf(BINDIR), BINDIR.Length);
			LogUtilCLP.Trace("installPath = " + cmdpath);
			return cmdpath;
		}

		/// <summary>
		/// コマンドの実行
		/// </summary>
		/// <param name="cmdpath">コマンドのパス</param>
		/// <param name="args">コマンドの引数</param>
		/// <returns>プロセスデータ</returns>
		public static Process ExecCmd(string cmdpath, string args)
		{
			//プロセス実行のプロパティ設定
			Process prc = new Process();
			ProcessStartInfo pri = prc.StartInfo;
			pri.FileName = cmdpath;
			pri.Arguments = args;
			pri.CreateNoWindow = true;
			pri.WindowStyle = ProcessWindowStyle.Hidden;

			//外部プロセスの実行
			prc.Start();

			// Start is not awaited. The caller gets the running process and decides whether to
			// wait for it, read its exit code or dispose it.
			return prc;
		}

		/// <summary>
		/// オペレーションシステム名取得
		/// </summary>
		/// <returns>オペレーションシステム名</returns>
		public static string GetOsName()
		{
			//情報取得
			if (string.IsNullOrEmpty(osName))
			{
				// An empty cached value also triggers a fetch, so after a failed WMI read every
				// call queries WMI again. Both names are refreshed together.
				GetOsInfo();
			}
			return osName;
		}
		
		/// <summary>
		/// ホスト名取得
		/// </summary>
		/// <returns>ホスト名</returns>
		public static string GetHostName()
		{
			//情報取得
			if (string.IsNullOrEmpty(hostName))
			{
				// Same lazy fetch as GetOsName; one GetOsInfo call fills both cached values.
				GetOsInfo();
			}
			return hostName;
		}

		/// <summary>
		/// オペレーションシステム情報取得
		/// </summary>
		public static void GetOsInfo()
		{
			try
			{
				//WMI情報を持つリストを取得
				List<Wmi> wmiList = Wmi.GetWmi(CollectCoreWmiName.Win32_OperatingSystem.ToString());

				//取得できた
				if (0 < wmiList.Count)
				{
					// Only the first returned row is used; its Caption and CSName give the OS name
					// and the host name.
					osName = wmiList[0].WmiObject["Caption"];
					hostName = wmiList[0].WmiObject["CSName"];
				}
				//取得できなかった
				else
				{
					osName = "";
					hostName = "";
				}
			}
			catch (WmiWrapper.WmiException ex)
			{
				//空文字列
				osName = "";
				hostName = "";
				// Only WmiException is caught here. Any other exception leaves both cached values
				// unchanged and reaches the caller.
				LogUtilCLP.Trace(string.Format("{0}(ErrorID:0x{1:x} class:{2})", ex.ErrorMsg, ex.ErrorID, ex.ClassName));
			}
		}

		/// <summary>
		/// バックグランドのディクショナリに登録します
		/// </summary>
		/// <param name="monname">モニタ名</param>
		/// <param name="rsctype">リソース名</param>
		/// <returns>true:成功 false:失敗</returns>
		public static bool AddBackGround(string monname, string rsctype)
		{
			try
			{
				//すでに存在していた場合処理を終了
				if (backGroundDict.ContainsKey(monname))
				{
					// A repeated registration keeps the first resource type and the current
					// background flag.
					return true;
				}

				// Newly registered monitors start in the background state.
				BackgroundInfo info = new BackgroundInfo(rsctype, true);

				backGroundDict.Add(monname, info);
				return true;
			}
			catch (Exception ex)
			{
				// A null monitor name makes ContainsKey throw ArgumentNullException, which ends up
				// here and gives false.
				LogUtilCLP.Trace(ex.ToString());
				return false;
			}
		}

		/// <summary>
		/// バックグランド情報をすべて取得します
		/// </summary>
		/// <returns>バックグランドディクショナリ</returns>
		public static Dictionary<string, BackgroundInfo> GetIsBackGroundDict()
		{
			return backGroundDict;
		}

		/// <summary>
		/// 指定したモニタ名のバックグランドをオフにします
		/// </summary>
		/// <param name="monname">モニタ名</param>
		/// <returns>オフ成功:true オフ失敗:false</returns>
		public static bool BackGroundOff(string monname)
		{
			// Returns false when the monitor was never registered through AddBackGround. Turning
			// off a monitor that is already off still returns true.
			bool ret = false;
			try
			{
				if (backGroundDict.ContainsKey(monname))
				{
					backGroundDict[monname].SetIsBackGround(false);
					LogUtilCLP.Trace("BackGround Off (" + monname + ")");
					ret = true;
				}

			}
			catch (Exception ex)
			{
				LogUtilCLP.Trace("BackGround Off failed (" + monname + ") " + ex.ToString());
			}
			return ret;
		}

		/// <summary>
		/// 指定したモニタ名のバックグランドをオンにします
		/// </summary>
		/// <param name="monname">モニタ名</param>
		/// <returns>オン成功:true オン失敗:false</returns>
		public static bool BackGroundOn(string monname)
		{
			// Mirrors BackGroundOff: false only for an unregistered name or a caught exception.
			bool ret = false;
			try
			{
				if (backGroundDict.ContainsKey(monname))
				{
					backGroundDict[monname].SetIsBackGround(true);
					LogUtilCLP.Trace("BackGround On (" + monname + ")");
					ret = true;
				}
			}
			catch (Exception ex)
			{
				LogUtilCLP.Trace("BackGround On failed (" + monname + ") " + ex.ToString());
			}
			return ret;
		}

		/// <summary>
		/// 指定したモニタ名のバックグランド状態を返します
		/// </summary>
		/// <param name="monname">モニタ名</param>
		/// <returns>true:バックグランドである false: バックグランドでない</returns>
		public static bool IsBackGroundByMonname(string monname)
		{
			// Unregistered monitors default to background, so this returns true for them.
			bool ret = true;
			try
			{
				if (backGroundDict.ContainsKey(monname))
				{
					ret = backGroundDict[monname].isBackGround;
				}
			}
			catch (Exception ex)
			{
				LogUtilCLP.Trace(ex.ToString());
			}
			return ret;
		}

		/// <summary>
		/// 指定リソースのバックグランド状態を返します
		/// </summary>
		/// <param name="rsctype">リソース名</param>
		/// <returns>true:バックグランドである false: バックグランドでない</returns>
		public static bool IsBackGroundByRscType(string rsctype)
		{
			// When several monitors share a resource type, the first one met in dictionary
			// enumeration decides. No match counts as background.
			foreach (string name in backGroundDict.Keys)
			{
				if (backGroundDict[name].RscType.Equals(rsctype))
				{
					return backGroundDict[name].isBackGround;
				}
			}
			return true;
		}

		/// <summary>
		/// 指定リソースのバックグランド状態を返します
		/// </summary>
		/// <param name="rsctype">リソース名</param>
		/// <param name="monname">モニタ名</param>
		/// <returns>true:バックグランドである false: バックグランドでない</returns>
		public static bool IsBackGroundByRscType(string rsctype,ref string monname)
		{
			// Works like the overload above but also reports which monitor matched. monname
			// becomes "" when none does.
			foreach (string name in backGroundDict.Keys)
			{
				if (backGroundDict[name].RscType.Equals(rsctype))
				{
					monname = name;
					return backGroundDict[name].isBackGround;
				}
			}
			monname = "";
			return true;
		}

		/// <summary>
		/// すべてのモニタがバックグランドかどうかを返します
		/// </summary>
		/// <returns>true:すべてバックグランドである false: バックグランドでないものがある</returns>
		public static bool IsBackGroundAll()
		{
			// A single monitor that is not in the background makes this false; an empty table
			// returns true.
			foreach (string name in backGroundDict.Keys)
			{
				if (!backGroundDict[name].isBackGround)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// モニタ名からリソース名を返します
		/// </summary>
		/// <param name="monname">モニタ名</param>
		/// <returns>リソース名</returns>
		public static string GetRscType(string monname)
		{
			string ret = "";
			try
			{
				// An unregistered name throws KeyNotFoundException, which is logged and turned
				// into "".
				ret = backGroundDict[monname].RscType;
			}
			catch (Exception ex)
			{
				LogUtilCLP.Trace(ex.ToString());
			}
			return ret;
		}
		#endregion
		#endregion


		/// <summary>
		/// オペレーションシステム名
		/// </summary>
		static string osName = null;

		/// <summary>
		/// ホスト名
		/// </summary>
		static string hostName = null;

		/// <summary>
		/// バックグランド情報格納ディクショナリです。
		/// Keyがモニタ名、ValueがBackgroundInfoです。
		/// </summary>
		static Dictionary<string, BackgroundInfo> backGroundDict = new Dictionary<string, BackgroundInfo>();

	}
}
