/*
 * Records start, stop, flush, shutdown, boot and reload operations as empty marker files named
 * ".srmadmin_<op>" in the install's bin directory; start and stop markers also carry "@<monitor>".
 * A writer creates a marker with CreateFile and can wait in IsDeleteFile until the marker
 * disappears. A reader scans with CheckEventControlFile and removes markers with DeleteFile or
 * AllDeleteFile. If a monitor has both a stop marker and a start marker, the stop marker wins, and
 * a scan that finds nothing yields a single Unknown entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Caltetix.HA.MidBase.Util;
using Caltetix.HA.SystemResourceMonitor.CommonFunction;
using System.IO;
using System.Threading;

namespace Caltetix.HA.SystemResourceMonitor.CommonFunction
{
	/// <summary>
	/// 起動操作（コマンド操作・内部ロジック操作）を制御するクラスです。
	/// </summary>
	public class EventControl
	{
		#region プロパティ
		/// <summary>
		/// 起動操作を識別するための識別子を取得します。
		/// </summary>
		private static Dictionary<EventControlType, string> EventControlFileName
		{
			get
			{
				// The table is built once, on first use. Unknown maps to "", so it has no marker
				// file.
				if (eventControlFileName == null)
				{
					eventControlFileName = new Dictionary<EventControlType, string>();
					//停止操作
					eventControlFileName[EventControlType.Stop] = ".srmadmin_stop";
					//開始操作
					eventControlFileName[EventControlType.Start] = ".srmadmin_start";
					//情報ファイル出力操作
					eventControlFileName[EventControlType.Flush] = ".srmadmin_flush";
					//クラスタシャットダウン操作
					eventControlFileName[EventControlType.Shutdown] = ".srmadmin_shutdown";
					//クラスタ起動操作
					eventControlFileName[EventControlType.Boot] = ".srmadmin_boot";
					//設定ファイル再読込操作
					eventControlFileName[EventControlType.Reload] = ".srmadmin_reload";
					//不明な起動操作
					eventControlFileName[EventControlType.Unknown] = "";
				}

				return eventControlFileName;
			}
		}

		/// <summary>
		/// 起動操作を識別するための識別子を取得します。
		/// </summary>
		public string Name { get; private set; }

		/// <summary>
		/// 起動操作の種別を取得します。
		/// </summary>
		public EventControlType Type { get; private set; }

		/// <summary>
		/// 監視対象の名前（種別がStop/Startの場合）を取得します。
		/// </summary>
		public string Monname { get; private set; }

		/// <summary>
		/// 起動操作が有効かどうかを取得します。
		/// </summary>
		public bool isValid { get; private set; }
		#endregion

		#region メンバ変数
		/// <summary>
		/// 起動操作記録用ファイルの絶対パスです
		/// </summary>
		private string ControlFilePath = "";
		#endregion

		#region コンストラクタ

		/// <summary>
		/// EventControlクラスの新しいインスタンスを初期化します。
		/// </summary>
		/// <param name="type">起動操作の種別</param>
		/// <param name="monname">監視対象の名前（種別がStop/Startの場合）</param>
		public EventControl(EventControlType type, string monname)
		{
			Type = type;
			Monname = monname;
			if (Type == EventControlType.Start
				   || Type == EventControlType.Stop)
			{
				// e.g. Start for monitor "mon1" gives ".srmadmin_start@mon1"; all other types use
				// the bare name.
				Name = EventControlFileName[type] + "@" + Monname;
			}
			else
			{
				Name = EventControlFileName[type];
			}

			// For Unknown the name is "", so the path is the directory itself; CreateFile skips
			// that case.
			ControlFilePath = Path.Combine(EventControlPath, Name);

			isValid = true;
		}


		#endregion
		
		#region 公開メソッド
		/// <summary>
		/// 起動操作記録用ファイルを作成します。
		/// </summary>
		public void CreateFile()
		{
			try
			{
				//Unknownはファイルを生成しない
				if (Type != EventControlType.Unknown)
				{
					// FileMode.Create creates the file or truncates it to zero length, and the
					// empty using block closes it at once, leaving only an empty marker.
					using (FileStream fs = new FileStream(ControlFilePath, FileMode.Create)) { };
				}
			}
			catch (Exception ex)
			{
				// Any failure reaches callers as CreateOperationException, carrying only the
				// original message.
				throw new CreateOperationException(ex.Message);
			}
		}

		/// <summary>
		/// 起動操作記録用ファイルを削除します。
		/// </summary>
		public void DeleteFile()
		{
			try
			{
				// File.Delete does not throw when the file is already gone, so deleting twice is
				// harmless. Other failures become DeleteOperationException.
				File.Delete(ControlFilePath);
			}
			catch (Exception ex)
			{
				throw new DeleteOperationException(ex.Message);
			}
		}

		/// <summary>
		/// 起動操作記録用ファイルが削除されているか確認を行います。
		/// </summary>
		/// <returns>true: 成功 false:失敗</returns>
		public bool IsDeleteFile()
		{
			// Polls until the marker disappears or OperationWaitTime seconds have passed, sleeping
			// FileCheckInterval seconds between checks; e.g. 10 and 1 give about ten checks. A
			// wait time of zero or less skips the loop and times out at once.
			DateTime fileCheckTime = DateTime.Now;

			//startsrm monname指定でファイルがビジーの場合0x00が返されるため、
			//処理が失敗しないように指定した時間内ファイルの存在確認を行う。
			while ((DateTime.Now - fileCheckTime).TotalSeconds < Caltetix.HA.SystemResourceMonitor.CommonFunction.Properties.Settings.Default.OperationWaitTime)
			{
				if (!File.Exists(ControlFilePath))
				{
					//正常完了
					return true;
				}
				Thread.Sleep(Caltetix.HA.SystemResourceMonitor.CommonFunction.Properties.Settings.Default.FileCheckInterval * 1000);
			}

			//タイムアウトした場合はファイルを削除する。
			DeleteFile();
			return false;
		}

		/// <summary>
		/// 全ての起動操作記録用ファイルを削除をします。
		/// </summary>
		public static void AllDeleteFile()
		{
			List<string> errorDeleteFileNames = new List<string>();
			// A failure on one name is collected and the loop goes on, so every other marker is
			// still tried.
			foreach (string filename in EventControlFileName.Values)
			{
				try
				{
					//Unknownの時は何もしない
					if (filename == "")
					{
						continue;
					}

                    //stop/startはファイル名の一部を取得する。
					if (filename == EventControlFileName[EventControlType.Start]
						   || filename == EventControlFileName[EventControlType.Stop])
					{
						// Start and stop markers carry a monitor suffix, so every file matching
						// the prefix followed by "@*" is removed.
						List<string> monDeleteFileNames = new List<string>(Directory.GetFiles(EventControlPath, filename + "@*"));
						foreach (string monfilename in monDeleteFileNames)
						{
							try
							{
								// GetFiles returns full paths, and Path.Combine with a rooted
								// second argument returns that argument, so this deletes exactly
								// the file that was found.
								File.Delete(Path.Combine(EventControlPath, monfilename));
							}
							catch (Exception)
							{
								errorDeleteFileNames.Add(monfilename);
							}
						}
					}
					else
					{
						File.Delete(Path.Combine(EventControlPath, filename));
					}
				}
				catch (Exception)
				{
					// Reached when listing the start or stop files fails, or when deleting a fixed
					// name fails; the bare marker name is recorded.
					errorDeleteFileNames.Add(filename);
				}
			}

            //一つでも削除に失敗しているファイルがあれば、エラーメッセージとして表示する。
            if (errorDeleteFileNames.Count != 0)
			{
				// The exception lists every name that could not be removed.
				throw new DeleteOperationException(errorDeleteFileNames);
			}

		}
		#endregion

		#region 静的メソッド
		/// <summary>
		/// 起動操作記録用ファイルが配置されているディレクトリのパスを取得します。
		/// </summary>
		private static string EventControlPath
		{
			get
			{
				if (string.IsNullOrEmpty(eventControlPath))
				{
					// Cached after the first call. GetInstallPath strips the last "\bin" from the
					// startup path, and "bin" is appended again here.
					eventControlPath = Path.Combine(Common.GetInstallPath(), @"bin");
				}
				return eventControlPath;
			}
		}

		/// <summary>
		/// 起動操作記録用ファイルが存在しているか
		/// </summary>
		/// <param name="type">起動操作記録用ファイル名</param>
		/// <param name="monname">監視対象の名前（種別がStop/Startの場合）</param>
		/// <returns>true:存在する false:存在しない</returns>
		public static bool EventControlFileExists(EventControlType type,string monname)
		{
			// Uses the same naming rule as the constructor, so this checks for the exact marker
			// that an EventControl of that type and monitor would create.
			if(type == EventControlType.Start || type == EventControlType.Stop)
			{
				return File.Exists(Path.Combine(EventControlPath, EventControlFileName[type] + "@" + monname));
			}
			return File.Exists(Path.Combine(EventControlPath, EventControlFileName[type]));
		}

		/// <summary>
		/// 起動操作記録用ファイルを確認し記録を作成します。
		/// </summary>
		public static List<EventControl> CheckEventControlFile()
		{
			string monname = "";
			List<EventControl> results = new List<EventControl>();
			// Matches every file with the marker prefix. A name outside the table produces no
			// entry.
			List<string> files = new List<string>(Directory.GetFiles(EventControlPath, ".srmadmin_*"));
			
			foreach (string filePath in files)
			{
				string fileName = Path.GetFileName(filePath);
				if (fileName != null)
				{
					// Stop is tested before Start, and both tests use Contains; flush, shutdown,
					// boot and reload need an exact name match.
					EventControl eventControl = null;
					
					//stopsrm
					if (fileName.Contains(EventControlFileName[EventControlType.Stop]))
					{
						//なければcontinue
						if (!fileName.Contains("@"))
						{
							continue;
						}
						// Takes the text after the first '@', up to a second '@' if there is one;
						// e.g. ".srmadmin_stop@mon1" gives "mon1".
						monname = fileName.Split('@')[1];
						
						//空はcontinue
						if (monname.Equals(""))
						{
							continue;
						}

						eventControl = new EventControl(EventControlType.Stop, monname);

						//同じ監視対象の開始操作がリストに居る場合は、その記録を無効にする。
						EventControl econtrol = results.Find(tmp => tmp.Type == EventControlType.Start && tmp.Monname.Equals(monname));
						// Whichever of the two files the directory listing returns first, a
						// monitor with both markers ends up with its start entry invalid and its
						// stop entry valid.
						if (econtrol != null)
						{
							econtrol.isValid = false;
						}
					}
					//startsrm
					else if (fileName.Contains(EventControlFileName[EventControlType.Start]))
					{
						//なければcontinue
						if (!fileName.Contains("@"))
						{
							continue;
						}
						monname = fileName.Split('@')[1];
						
						//空はcontinue
						if (monname.Equals(""))
						{
							continue;
						}

						eventControl = new EventControl(EventControlType.Start, monname);

						//同じ監視対象の停止操作がリストに居る場合は、この記録を無効にする。
						if (results.Find(tmp => tmp.Type == EventControlType.Stop && tmp.Monname.Equals(monname)) != null)
						{
							// The mirror case: the stop entry was listed first, so the new start
							// entry is invalid from the outset.
							eventControl.isValid = false;
						}
					}
					//それ以外
					else
					{
						// Any other name that merely starts with the marker prefix leaves
						// eventControl null and is skipped.
						if (fileName == EventControlFileName[EventControlType.Flush])
						{
							eventControl = new EventControl(EventControlType.Flush, "");
						}
						else if (fileName == EventControlFileName[EventControlType.Shutdown])
						{
							eventControl = new EventControl(EventControlType.Shutdown, "");
						}
						else if (fileName == EventControlFileName[EventControlType.Boot])
						{
							eventControl = new EventControl(EventControlType.Boot, "");
						}
						else if (fileName == EventControlFileName[EventControlType.Reload])
						{
							eventControl = new EventControl(EventControlType.Reload, "");
						}
					}
					if (eventControl != null)
					{
						results.Add(eventControl);
					}
				}
			}
			if (results.Count == 0)
			{
				// Callers always get at least one entry; a lone Unknown entry means no usable
				// marker was found.
				results.Add(new EventControl(EventControlType.Unknown, ""));
			}
			return results;
		}
		#endregion
		#region メンバ変数
		/// <summary>
		/// 起動操作を識別するための識別子です。
		/// </summary>
		private static Dictionary<EventControlType, string> eventControlFileName = null;

		/// <summary>
		/// 起動操作記録用ファイルが配置されているディレクトリのパスです。
		/// </summary>
		private static string eventControlPath = string.Empty;
		#endregion
	}
}
