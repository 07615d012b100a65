/*
 * Parses the command line into an ArgsInfo, holds a system-wide named mutex so only one copy runs
 * at a time, and then drives the local "clpsra" Windows service. Main validates the arguments,
 * takes the mutex, initialises logging and calls EventOperation, then turns the outcome into exit
 * code 0 or 1. EventOperation checks the service state and writes a control file through
 * EventControl. For Boot or Shutdown it also starts or stops the service and removes the file if
 * that fails. The static waitTime is set in Main before EventOperation reads it, and ServiceWait
 * applies it as the wait limit for each service transition.
 */
using System;
using System.ServiceProcess;
using System.Threading;
using Caltetix.HA.MidBase.Util;
using Caltetix.HA.SystemResourceMonitor.CommonFunction;
using Caltetix.HA.SystemResourceMonitor.SrmadminFunction.Properties;

namespace Caltetix.HA.SystemResourceMonitor.SrmadminFunction
{
    /// <summary>
    /// コマンドライン引数情報
    /// </summary>
    public class ArgsInfo
    {
        /// <summary>
        /// イベント制御種別
        /// </summary>
        public EventControlType Type { get; private set; }

        /// <summary>
        /// ヘルプ指定
        /// </summary>
        public bool IsHelp { get; private set; }

        /// <summary>
        /// ヘルプ
        /// </summary>
        public string Usage { get; private set; }

        /// <summary>
        /// モニタ名
        /// </summary>
        public string Monname { get; private set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="type">イベント制御種別</param>
        /// <param name="isHelp">ヘルプ指定</param>
        /// <param name="monname">モニタ名</param>
        private ArgsInfo(EventControlType type, bool isHelp, string monname)
        {
            this.Type = type;
            this.IsHelp = isHelp;
            // Usage is built on every construction, so every successful parse reads the service
            // display name through OutputUsage, even when help was not requested.
            this.Usage = OutputUsage();
            this.Monname = monname;
        }

        /// <summary>
        /// 指定した引数からArgsInfoを生成する。
        /// </summary>
        /// <param name="args">コマンドライン引数</param>
        /// <returns>ArgsInfoインスタンス</returns>
        /// <exception cref="ArgumentException">コマンドライン引数が不正の場合</exception>
        public static ArgsInfo GetArgsInfo(string[] args)
        {
            bool isHelp = false;
            // Unknown here means no -c option was given, and the empty monname means no -m option
            // was given; Main and the Start/Stop check below test for these defaults.
            EventControlType type = EventControlType.Unknown;
            string monname = "";

            // The longest valid form is "-c X -m Y", which is four tokens. "-c start -m mon -h"
            // has five tokens and is rejected even though each option on its own is valid.
            if (args.Length > 4)
            {
                throw new ArgumentException();
            }

            // Options may come in any order and may repeat, and a later -c or -m overwrites the
            // earlier value. For example, "-c start -c stop -m a" yields Stop with monitor "a".
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "-c")
                {
                    // The index is advanced to consume the option's value. The length check
                    // rejects a trailing "-c" that has no value.
                    i++;
                    if (args.Length <= i)
                    {
                        throw new ArgumentException();
                    }

                    // Matching is exact and case-sensitive, so "Start" or "BOOT" falls through to
                    // the final else and throws.
                    if (args[i] == "start")
                    {
                        type = EventControlType.Start;
                    }
                    else if (args[i] == "stop")
                    {
                        type = EventControlType.Stop;
                    }
                    else if (args[i] == "shutdown")
                    {
                        type = EventControlType.Shutdown;
                    }
                    else if (args[i] == "boot")
                    {
                        type = EventControlType.Boot;
                    }
                    else if (args[i] == "flush")
                    {
                        type = EventControlType.Flush;
                    }
                    else
                    {
                        throw new ArgumentException();
                    }
                }
                else if (args[i] == "-h")
                {
                    // -h takes no value and parsing continues, so an invalid token later in the
                    // line still throws instead of showing help.
                    isHelp = true;
                }
                else if (args[i] == "-m")
                {
                    i++;
                    if (args.Length <= i)
                    {
                        throw new ArgumentException();
                    }
                    // Any following token is taken as the name, even one starting with a dash. For
                    // example, "-m -h" sets monname to "-h" and does not set help.
                    monname = args[i];
                }
                else
                {
                    throw new ArgumentException();
                }
            }

            // Only Start and Stop require a monitor name. Boot, Shutdown, Flush and Unknown accept
            // a name and ignore it. So "-c stop" alone throws, while "-c flush -m a" passes.
            if ((type == EventControlType.Start && monname.Equals("")) ||
                type == EventControlType.Stop && monname.Equals(""))
            {
                throw new ArgumentException();
            }

            return new ArgsInfo(type, isHelp, monname);
        }

        /// <summary>
        /// ヘルプを出力する
        /// </summary>
        /// <returns>ヘルプメッセージ</returns>
        public static string OutputUsage()
        {
            string usage = Environment.NewLine;
            // "." is the local machine. DisplayName fills the {0} placeholder in the Start, Stop,
            // Boot and Shutdown usage texts.
            ServiceController sc = new ServiceController("clpsra", ".");

            usage += "    Usage : clpsraadmin.exe -c {start|stop} -m <monname>" + Environment.NewLine;
            usage += "                      -c start -m <monname> " + string.Format(Resource.UsageStart, sc.DisplayName) + Environment.NewLine;
            usage += "                      -c stop -m <monname>  " + string.Format(Resource.UsageStop, sc.DisplayName) + Environment.NewLine + Environment.NewLine;
            usage += "            clpsraadmin.exe -c {boot|shutdown|flush}" + Environment.NewLine;
            usage += "                      -c boot               " + string.Format(Resource.UsageBoot, sc.DisplayName) + Environment.NewLine;
            usage += "                      -c shutdown           " + string.Format(Resource.UsageShutdown, sc.DisplayName) + Environment.NewLine;
            // The Flush and Help texts are appended as they are, without formatting, so the
            // display name is not inserted into them.
            usage += "                      -c flush              " + Resource.UsageFlush + Environment.NewLine + Environment.NewLine;
            usage += "            clpsraadmin.exe -h" + Environment.NewLine;
            usage += "                      -h                    "  + Resource.UsageHelp + Environment.NewLine;

            return usage;
        }
    }

    /// <summary>
    /// Holds all its state in static fields, which Main sets and EventOperation reads.
    /// </summary>
    class Srmadmin
    {
        /// <summary>排他制御用オブジェクト</summary>
        private static Mutex mutexObject;

        /// <summary>Serviceへのコマンドタイムアウト時間(単位:ミリ秒)</summary>
        private static uint waitTime;

        /// <summary>引数情報</summary>
        private static ArgsInfo argsInfo;

        /// <summary>
        /// メイン処理
        /// </summary>
        /// <param name="args">コマンドラインパラメータ</param>
        /// <returns>終了コード</returns>
        static int Main(string[] args)
        {
            // コマンドライン情報取得
            try
            {
                argsInfo = ArgsInfo.GetArgsInfo(args);

                // With no -c and no -h (empty args, or only "-m mon"), the usage is printed with
                // an error and the exit code is 1. Help wins over a command: "-c boot -h" prints
                // help, exits 0 and does nothing else.
                if (argsInfo.Type == EventControlType.Unknown && !argsInfo.IsHelp)
                {
                    Console.WriteLine(Resource.ArgumentFormatError + Environment.NewLine + argsInfo.Usage);
                    return 1;
                }
                else if (argsInfo.IsHelp)
                {
                    Console.WriteLine(argsInfo.Usage);
                    return 0;
                }
            }
            catch (ArgumentException)
            {
                // argsInfo was not assigned when parsing threw, so the usage text is built through
                // the static OutputUsage.
                Console.WriteLine(Resource.ArgumentFormatError + Environment.NewLine + ArgsInfo.OutputUsage());
                return 1;
            }

            try
            {
                //timeoutの取得とタイムアウト時間をmsec単位に変更  
                waitTime = Settings.Default.CommandWaitTime * 1000;

                Int32 mutexTime;
                // The setting is in seconds and has been converted to milliseconds above. A value
                // of 0, or one that does not fit in an int, gives -1, which makes WaitOne wait
                // indefinitely. Otherwise the mutex wait is twice the service wait: the default 30
                // gives waitTime 30000 and mutexTime 60000 ms. EventOperation can call ServiceWait
                // twice, and each call can last up to waitTime.
                if (waitTime == 0 || waitTime >= int.MaxValue)
                {
                    mutexTime = -1;
                }
                else
                {
                    mutexTime = (Int32)(waitTime + waitTime);
                }

                try
                {
                    // mutex の生成
                    string mutexName = @"Global\" + System.Diagnostics.Process.GetCurrentProcess().ProcessName;
                    // The "Global\" prefix makes the mutex visible across terminal sessions. The
                    // name comes from the running process name, so copies started under a
                    // different executable name do not share it. Ownership is taken by WaitOne,
                    // not at creation.
                    mutexObject = new Mutex(false, mutexName);

                    // False means the wait ran out while another instance held the mutex. Logging
                    // is not initialised yet, so this only prints to the console and exits 1.
                    if (!mutexObject.WaitOne(mutexTime, false))
                    {
                        System.Console.WriteLine(Resource.SrmadminIsAlreadyStarted);
                        return 1;
                    }
                }
                catch (Exception)
                {
                    // Any failure to create or wait on the mutex ends the run with exit code 1.
                    // This includes the AbandonedMutexException that WaitOne throws when a
                    // previous owner ended without releasing it.
                    System.Console.WriteLine(Resource.MultipleExecFailed);
                    return 1;
                }

                // ログ出力
                LogUtilCLP.Init();
                LogUtilCLP.Trace(Resource.AdminStart);
                string arg = "";
                foreach (string s in args)
                {
                    // Joins the raw arguments for the trace. For example, {"-c","start","-m","m1"}
                    // becomes " -c start -m m1", and Trim removes the leading space.
                    arg += " " + s;
                }
                LogUtilCLP.Trace(string.Format(Resource.Args, arg.Trim()));

                // A failure throws out of this call, so the success log and event log entries
                // below are written only after the operation has completed.
                EventOperation(argsInfo.Type, argsInfo.Monname);

                LogUtilCLP.Info(string.Format(Resource.SuccessOperationEvent, argsInfo.Type));
                // Writes a Windows event with this fixed numeric ID, the flag true, and the
                // control type name as its single insertion string.
                LogUtilCLP.EventLog(1073762170u, true, new string[] { argsInfo.Type.ToString() });
                LogUtilCLP.Trace(Resource.AdminEnd);
                LogUtilCLP.Term();
                
                // mutex の解放
                mutexObject.ReleaseMutex();

                // mutex の破棄
                mutexObject.Close();
                GC.KeepAlive(mutexObject);

                // Exit code 0 is reached only when EventOperation returned without throwing.
                return 0;
            }
            catch (OperationException e)
            {
                // The message of an OperationException is already a formatted resource text, so it
                // is logged as it is. Both catch blocks then fall through to release the mutex.
                LogUtilCLP.Error(e.Message);
                LogUtilCLP.Trace(Resource.AdminEnd);
                LogUtilCLP.Term();
            }
            catch (Exception e)
            {
                // This also catches the InvalidOperationException that EventOperation rethrows
                // when the service refuses a start or stop.
                LogUtilCLP.Error(e.Message);
                LogUtilCLP.Trace(Resource.AdminEnd);
                LogUtilCLP.Term();
            }

            // mutex の解放
            mutexObject.ReleaseMutex();

            // mutex の破棄
            mutexObject.Close();
            GC.KeepAlive(mutexObject);

            // Every path that reaches this point failed after the mutex was acquired.
            return 1;
        }

        /// <summary>
        /// 制御情報Fileの作成・削除とSRMServiceControlを行う。
        /// </summary>
        /// <param name="type">イベント制御種別</param>
        /// <param name="monname">モニタ名</param>
        /// <exception cref="OperationException">パラメータ不正やService起動失敗時に発生する。</exception>
        private static void EventOperation(EventControlType type, string monname)
        {
            // The wait is in milliseconds, and 0 means ServiceWait waits with no limit.
            uint wait = waitTime;
            ServiceController sc = new ServiceController("clpsra", ".");
            // ServiceController caches Status until it is refreshed, and WaitForStatus refreshes
            // it. So the checks in the switch below read the state as it was at this first read.
            LogUtilCLP.Trace(string.Format(Resource.SRMServiceStatus, sc.Status.ToString()));

            try
            {
                // シャットダウン・ブート以外は正常にサービスが起動していることを前提とする
                switch (type)
                {
                    case EventControlType.Stop:
                    case EventControlType.Start:
                    case EventControlType.Flush:
                        // For these three types, a service that is not Running fails before any
                        // control file is written. Main turns this into exit code 1.
                        if (sc.Status != ServiceControllerStatus.Running)
                        {
                            throw new OperationException(
                                string.Format(Resource.SRMNotRunning, sc.DisplayName));
                        }
                        break;
                    // Stopped means there is nothing to shut down. StopPending is only awaited.
                    // StartPending is awaited until Running and then falls through to create the
                    // file and stop the service. Any other state, such as Paused, goes straight to
                    // the file and Stop.
                    case EventControlType.Shutdown:
                        // サービスが起動していない場合は終了
                        if (sc.Status == ServiceControllerStatus.Stopped)
                        {
                            LogUtilCLP.Trace(string.Format(Resource.SRMNotRunning, sc.DisplayName));
                            // Returning here writes no control file, and Main logs the run as a
                            // success.
                            return;
                        }
                        // サービス停止中はサービスが停止するまで待つだけ
                        // （こちらからStopすると再起動してしまう）
                        if (sc.Status == ServiceControllerStatus.StopPending)
                        {
                            ServiceWait(sc, ServiceControllerStatus.Stopped, wait);
                            LogUtilCLP.Trace(string.Format(Resource.SRMNotRunning, sc.DisplayName));
                            return;
                        }
                        // サービス起動中の場合は、サービスが起動するまで待つ
                        // （shutdown時のみ必要な処理）
                        if (sc.Status == ServiceControllerStatus.StartPending)
                        {
                            ServiceWait(sc, ServiceControllerStatus.Running, wait);
                        }
                        break;
                    // Boot mirrors Shutdown. Running returns at once, StartPending is only
                    // awaited, and StopPending is awaited until Stopped before the file is created
                    // and Start is called.
                    case EventControlType.Boot:
                        // サービスが起動中のならば終了
                        if (sc.Status == ServiceControllerStatus.Running)
                        {
                            LogUtilCLP.Trace(string.Format(Resource.SRMRunning, sc.DisplayName));
                            return;
                        }
                        // サービス起動中の場合は、サービスが起動するまで待つだけ
                        // （こちらからStartすると再起動してしまう）
                        if (sc.Status == ServiceControllerStatus.StartPending)
                        {
                            ServiceWait(sc, ServiceControllerStatus.Running, wait);
                            LogUtilCLP.Trace(string.Format(Resource.SRMRunning, sc.DisplayName));
                            return;
                        }
                        // サービス停止中である場合は、停止が終わってからBoot操作を
                        // 行うので、停止を待つ
                        // （boot時のみ必要な処理）
                        if (sc.Status == ServiceControllerStatus.StopPending)
                        {
                            ServiceWait(sc, ServiceControllerStatus.Stopped, wait);
                        }
                        break;
                }
                
            }
            catch (System.ServiceProcess.TimeoutException)
            {
                // A timeout in these preliminary waits happens before any control file exists, so
                // there is nothing to remove.
                LogUtilCLP.Error(string.Format(Resource.ServiceTimeOut, type, wait));
                throw new OperationException(string.Format(Resource.FailedOperationEvent, type.ToString()));
            }

            // 制御ファイルの作成
            EventControl ev = new EventControl(type, monname);
            // The file is written for every type that reaches this point. For Start, Stop and
            // Flush, writing it is the only action this method takes.
            ev.CreateFile();

            LogUtilCLP.Trace(string.Format(Resource.CreateFile, ev.Name));
            LogUtilCLP.Trace(string.Format(Resource.OperationEvent, type.ToString()));

            try
            {
                // Only Boot and Shutdown change the service state. Each one waits for the final
                // state and logs the status it reached.
                if (type == EventControlType.Boot)
                {
                    sc.Start();
                    ServiceWait(sc, ServiceControllerStatus.Running, wait);
                    LogUtilCLP.Trace(string.Format(Resource.SRMServiceStatus, sc.Status.ToString()));
                }
                else if (type == EventControlType.Shutdown)
                {
                    sc.Stop();
                    ServiceWait(sc, ServiceControllerStatus.Stopped, wait);
                    LogUtilCLP.Trace(string.Format(Resource.SRMServiceStatus, sc.Status.ToString()));
                }
            }
            catch (System.ServiceProcess.TimeoutException)
            {
                LogUtilCLP.Error(string.Format(Resource.ServiceChangeTimeOut, type, wait));
                // The control file is removed before the failure is reported, so a failed Boot or
                // Shutdown leaves no file behind.
                ev.DeleteFile();
                throw new OperationException(string.Format(Resource.FailedOperationEvent, type.ToString()));
            }
            catch (InvalidOperationException)
            {
                // The service refused the state change (disabled, for example): the control file goes too.
                ev.DeleteFile();
                // The rethrow keeps the original exception type. Main's general catch logs its
                // message and exits 1.
                throw;
            }

            // A false result is reported as a failed operation, and Main turns it into exit code
            // 1.
            if (!ev.IsDeleteFile())
            {
                throw new OperationException(string.Format(Resource.FailedOperationEvent, type.ToString()));
            }
        }

        /// <summary>
        /// 指定した時間までサービスの状態変化を待つ。
        /// 指定時間は、WaitForStatusメソッドのargsの値をmsec単位に変換する必要がある。<br />
        /// 参照：http://go.microsoft.com/fwlink/?linkid=20991&clcid=0x409
        /// </summary>
        /// <param name="sc">ServiceController</param>
        /// <param name="targetStat">指定するstatus</param>
        /// <param name="time">タイムアウト時間（単位：ミリ秒）</param>
        private static void ServiceWait(ServiceController sc, ServiceControllerStatus targetStat, uint time)
        {
            // With a zero wait, WaitForStatus blocks until the status is reached, with no limit.
            if (time == 0)
            {
                sc.WaitForStatus(targetStat);
            }
            else
            {
                // With the default setting of 30 s, time is 30000 ms. When the wait runs out,
                // WaitForStatus throws System.ServiceProcess.TimeoutException, which
                // EventOperation catches.
                sc.WaitForStatus(targetStat, TimeSpan.FromMilliseconds(time));
            }
        }
    }
}
