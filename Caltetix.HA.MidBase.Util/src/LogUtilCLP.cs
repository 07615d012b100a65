/*
 * Appends timestamped, leveled lines to a per-process log file and reports numbered events to the
 * Windows event log. Every public method ends in Write. Write serializes writers with one lock,
 * resolves the file path on first use and swallows its own failures, so logging never throws to
 * the caller.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace Caltetix.HA.MidBase.Util
{
	/// <summary>
	/// ログ出力クラス
	/// インストールパスの log フォルダにプロセスごとのログファイルを出力し、イベントログを書き込みます。
	/// </summary>
	public static class LogUtilCLP
	{
		private static readonly object lockObj = new object();
		private static string logFilePath;

		/// <summary>
		/// プロセス名(Mono 上でも実行ファイル名になるようエントリアセンブリ名を優先)
		/// </summary>
		private static string ProcessName
		{
			get
			{
				var entry = System.Reflection.Assembly.GetEntryAssembly();
				return entry != null ? entry.GetName().Name : Process.GetCurrentProcess().ProcessName;
			}
		}

		/// <summary>
		/// ログ出力初期化
		/// </summary>
		public static void Init()
		{
			Write("INFO", "----- start " + ProcessName + " -----");
		}

		/// <summary>
		/// ログ出力終了
		/// </summary>
		public static void Term()
		{
			Write("INFO", "----- end " + ProcessName + " -----");
		}

		public static void Trace(string message)
		{
			Write("TRACE", message);
		}

		public static void Trace(string message, Exception ex)
		{
			Write("TRACE", message + " " + ex);
		}

		public static void Info(string message)
		{
			Write("INFO", message);
		}

		public static void Warn(string message)
		{
			Write("WARN", message);
		}

		public static void Error(string message)
		{
			Write("ERROR", message);
		}

		/// <summary>
		/// イベントログ出力
		/// </summary>
		/// <param name="id">メッセージ番号(上位2ビットが重要度 01:情報 10:警告 11:エラー)</param>
		/// <param name="isInc">置換文字列をメッセージに含めるか</param>
		/// <param name="strings">置換文字列</param>
		public static void EventLog(uint id, bool isInc, params string[] strings)
		{
			EventLogEntryType type;
			// The top two bits of id choose the type: 0xC0000001 >> 30 is 3 (Error), 0x80000001
			// gives 2 (Warning), and 0 or 1 both map to Information.
			switch (id >> 30)
			{
				case 3: type = EventLogEntryType.Error; break;
				case 2: type = EventLogEntryType.Warning; break;
				default: type = EventLogEntryType.Information; break;
			}
			string message = isInc ? string.Join(" ", strings) : string.Empty;
			// The event is written to the log file first, so it is recorded even when the event
			// log calls below fail.
			Write("EVENT", string.Format("{0} 0x{1:X8} {2}", type, id, message));
			try
			{
				string source = ProcessName;
				// A missing source is registered under the Application log; any exception from
				// these calls is written to the log file instead of reaching the caller.
				if (!System.Diagnostics.EventLog.SourceExists(source))
					System.Diagnostics.EventLog.CreateEventSource(source, "Application");
				System.Diagnostics.EventLog.WriteEvent(source, new EventInstance(id, 0, type), isInc ? strings : new string[0]);
			}
			catch (Exception ex)
			{
				Write("ERROR", "EventLog failed. " + ex.Message);
			}
		}

		private static void Write(string level, string message)
		{
			lock (lockObj)
			{
				try
				{
					// The path is built once: an assembly in <dir>\bin logs to <dir>\log\<process
					// name>.log. If anything here throws, logFilePath stays null and the next call
					// tries again.
					if (logFilePath == null)
					{
						string bin = Path.GetDirectoryName(typeof(LogUtilCLP).Assembly.Location);
						string dir = Path.Combine(Path.GetDirectoryName(bin), "log");
						Directory.CreateDirectory(dir);
						logFilePath = Path.Combine(dir, ProcessName + ".log");
					}
					File.AppendAllText(logFilePath, string.Format("{0:yyyy/MM/dd HH:mm:ss.fff} [{1}] {2} {3}{4}",
						DateTime.Now, System.Threading.Thread.CurrentThread.ManagedThreadId, level, message, Environment.NewLine), Encoding.UTF8);
				}
				catch (Exception)
				{
					// ログ出力の失敗は呼び出し元に影響させない
				}
			}
		}
	}
}
