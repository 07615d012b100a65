/*
 * Exercises the action stage that follows analysis. Each test writes a configuration through
 * SrmEnv.Load and produces one cycle's detections with SrmEnv.Analyze or AnalyzeTests.DiskCycle.
 * Act then passes those detections to SRMOperationFactory.Action once per configured monitor
 * resource, and the test checks the side effects: event log entries, killed processes and script
 * runs. For event checks, EventDir has to point Mono's local event log at a fresh directory before
 * the actions run, and WaitEvent then polls the files written there. Foreground switches the
 * background flags, and tests that use it switch them back in finally.
 */
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Management;
using System.Threading;
using Caltetix.HA.SystemResourceMonitor.CommonFunction;
using Caltetix.HA.SystemResourceMonitor.ConfigurationFileFunction;
using Caltetix.HA.SystemResourceMonitor.OperationFunction;
using Xunit;
using SysProcess = System.Diagnostics.Process;

namespace Caltetix.Tests
{
    /// <summary>対処 (007 ファクトリ -> プラグインフレーム -> 004 のプロバイダ) を、解析の検知結果に対してサービスと同じ順で呼ぶテスト</summary>
    [Collection("Configuration")]
    public class ActionTests
    {
        /// <summary>
        /// A NAME of "*" matches any command line, as the AnalyzeTests pattern cases show, so the
        /// process rows built by SrmEnv.Proc are always targets.
        /// </summary>
        const string Psrw = "<PROCESS><NAME>*</NAME></PROCESS>";

        /// <summary>CPU負荷 1 回で検知する設定と、そのアクション</summary>
        static string Cpu(string actions)
        {
            // A count of 1 with a rate of 50 means one sample at 50 or above is enough, so
            // Proc(..., cpu: 100) is detected in a single Analyze call. The caller's action
            // elements are spliced in after PRACTICE ENABLE and EVENTLOG_REPORT ERROR.
            return "<CPU_LOAD><CPU_LOAD_CHECK_COUNT>1</CPU_LOAD_CHECK_COUNT><CPU_LOAD_CHECK_RATE>50</CPU_LOAD_CHECK_RATE><actions>"
                + "<PRACTICE>ENABLE</PRACTICE><EVENTLOG_REPORT>ERROR</EVENTLOG_REPORT>" + actions + "</actions></CPU_LOAD>";
        }

        /// <summary>サービスと同じ: 検知結果を監視リソースごとに Action へ</summary>
        static void Act(AnalyseException found)
        {
            // found must not be null, because its result lists are read directly. Every monitor
            // resource receives the same lists. Run fails the test if an action ends in any
            // exception other than AnalyseException.
            foreach (HaSrmAnalyze monitor in ConfigurationFile.HaSrmAnalyzeConfigList)
                SrmEnv.Run(SRMOperationFactory.Action(found.AnalyzeResultDict.Values.ToList(), found.AnalyzeSystemResult,
                    found.AnalyzeDiskResultList, found.AnalyzeDiskCapacityResultList, monitor));
        }

        /// <summary>Mono のローカルイベントログの置き場を新しくする</summary>
        static string EventDir()
        {
            // The GUID gives each test its own log directory, so entries written by earlier tests
            // cannot satisfy WaitEvent.
            string dir = Path.Combine(Path.GetTempPath(), "srm-ev-" + Guid.NewGuid().ToString("N"));
            // The "local:" prefix selects Mono's file-based event log at dir. It has to be set
            // before Act so the action's entries land there.
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + dir);
            return dir;
        }

        /// <summary>メッセージ番号 id のイベントが置換文字列 strings で書かれるのを待つ</summary>
        static string WaitEvent(string dir, uint id, int tries, params string[] strings)
        {
            // The sleep is in the iterator, so every pass waits 200 ms, including passes skipped
            // by continue. For example, 100 tries is about 20 s and 10 tries about 2 s.
            for (int i = 0; i < tries; i++, Thread.Sleep(200))
            {
                // The directory only appears after the first entry is written.
                if (!Directory.Exists(dir))
                    continue;
                foreach (string file in Directory.GetFiles(dir, "*.log", SearchOption.AllDirectories))
                {
                    string entry = File.ReadAllText(file);
                    // An entry matches when it has the InstanceID line and, right after a newline,
                    // the given strings joined and terminated by NUL. The strings therefore have
                    // to be the entry's leading replacement strings, in the same order.
                    if (entry.Contains("InstanceID: " + id + "\n") && entry.Contains("\n" + string.Join("\0", strings) + "\0"))
                        return entry;
                }
            }
            // null means timed out. The background case of the foreground test expects exactly
            // this.
            return null;
        }

        /// <summary>プロセス (ゾンビを含まず) が無くなるのを待つ</summary>
        static bool Gone(int pid)
        {
            // Polls 50 times at 200 ms, about 10 s in total.
            for (int i = 0; i < 50; i++, Thread.Sleep(200))
            {
                try
                {
                    // An empty cmdline means the process has exited but is still a zombie, which
                    // counts as gone.
                    if (File.ReadAllText("/proc/" + pid + "/cmdline").Length == 0)
                        return true;
                }
                catch (IOException)
                {
                    // A missing /proc entry raises an IOException subclass once the process has
                    // been reaped, and that also counts as gone.
                    return true;
                }
            }
            return false;
        }

        /// <summary>監視リソースをフォアグラウンド (clpsraadmin -c start) に、終わればバックグラウンドに戻す</summary>
        static void Foreground(string monitor, string type, bool on)
        {
            // After this monitor is added, every name in the background dictionary is switched,
            // not only this one. on calls BackGroundOff and off calls BackGroundOn.
            Common.AddBackGround(monitor, type);
            foreach (string name in Common.GetIsBackGroundDict().Keys.ToList())
            {
                if (on) Common.BackGroundOff(name); else Common.BackGroundOn(name);
            }
        }

        /// <summary>
        /// Foreground waits up to 100 tries for the event. Background waits only 10 tries, because
        /// there the wait is expected to time out.
        /// </summary>
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void ActionWritesEventOnlyWhenMonitorIsInForeground(bool foreground)
        {
            string events = EventDir();
            SrmEnv.Load("", SrmEnv.Monitor("psrw", "p1", Psrw + Cpu("")));
            Foreground("p1", "psrw", foreground);
            try
            {
                Act(SrmEnv.Analyze(SrmEnv.Proc(4242, 1000, 100)));
                // プロセスリソース異常: 監視リソース名, 異常の種類, PID, パス
                string entry = WaitEvent(events, 0xC0004F86, foreground ? 100 : 10, "p1", "cpu", "4242", "/usr/bin/app");
                Assert.Equal(foreground, entry != null);
            }
            finally
            {
                // Restores background so later tests do not start with the monitor in foreground.
                Foreground("p1", "psrw", false);
            }
        }

        [Fact]
        public void ActionWritesEventForDiskCapacityNotice()
        {
            string events = EventDir();
            // NOTICE_CHECK 1 sits below the root used rate, which DiskAnalyzeFlagsRoot asserts is
            // over 1, while WARNING_CHECK 100 cannot be reached. Only a notice is expected.
            SrmEnv.Load("", SrmEnv.Monitor("sraw", "s1", "<DISKCAPACITY><actions><PRACTICE>ENABLE</PRACTICE></actions><mountpoint name=\"1\"><MOUNT_POINT>/</MOUNT_POINT>"
                + "<RATE><CHECK>ENABLE</CHECK><NOTICE_CHECK>1</NOTICE_CHECK><NOTICE_CHECK_COUNT>1</NOTICE_CHECK_COUNT><WARNING_CHECK>100</WARNING_CHECK></RATE>"
                + "</mountpoint></DISKCAPACITY>"));
            Foreground("s1", "sraw", true);
            try
            {
                // A notice is detected only on the cycle after NOTICE_CHECK_COUNT is passed, so
                // the first cycle's result is discarded and the second cycle's result is acted on.
                AnalyzeTests.DiskCycle();
                Act(AnalyzeTests.DiskCycle());
                // ディスク容量異常: 監視リソース名, 判定の種類, 注意/警告, マウントポイント
                Assert.NotNull(WaitEvent(events, 0xC0004F88, 100, "s1", "used rate", "notice", "/"));
            }
            finally
            {
                Foreground("s1", "sraw", false);
            }
        }

        /// <summary>PROCESS_KILL: ACTION_PROCESS の MODE が Deny なら一覧のものを、Allow なら一覧に無いものを止めない</summary>
        [Theory]
        [InlineData("Deny", "", true)]
        [InlineData("Deny", "sleep", false)]
        [InlineData("Allow", "sleep", true)]
        [InlineData("Allow", "", false)]
        public void ActionKillsFlaggedProcessAsActionProcessListAllows(string mode, string name, bool killed)
        {
            // Cases: Deny with an empty list kills, and Deny listing "sleep" spares. Allow listing
            // "sleep" kills, and Allow with an empty list spares. Each spared case expects a
            // different message ID.
            string events = EventDir();
            // A real sleep process supplies a live PID for the kill action.
            SysProcess sleep = SysProcess.Start("sleep", "60");
            try
            {
                SrmEnv.Load("<ACTION_PROCESS><MODE>" + mode + "</MODE><list name=\"1\"><NAME>" + name + "</NAME></list></ACTION_PROCESS>",
                    SrmEnv.Monitor("psrw", "p1", Psrw + Cpu("<PROCESS_KILL>ENABLE</PROCESS_KILL>")));
                // 収集と同じく WMI (Win32_Process) のプロセス名と起動日時: 対処はこれで PID の使い回しを見分ける
                ManagementBaseObject wmi = new ManagementClass("Win32_Process").GetInstances().Cast<ManagementBaseObject>()
                    .Single(o => o["ProcessId"].ToString() == sleep.Id.ToString());
                // The real PID, WMI name and CreationDate make the row match the running process.
                // Proc sets CommandLine to "/usr/bin/sleep -x", which is why the events below
                // expect that string.
                Act(SrmEnv.Analyze(SrmEnv.Proc((uint)sleep.Id, 1000, 100, wmi["Name"].ToString(), wmi["CreationDate"].ToString())));
                if (killed)
                {
                    // Allows up to 40 s for the kill action to end the process.
                    Assert.True(sleep.WaitForExit(40000));
                    Assert.NotNull(WaitEvent(events, 0x80004F6E, 100, "/usr/bin/sleep -x", sleep.Id.ToString(), "ENABLE"));
                }
                else
                {
                    Assert.NotNull(WaitEvent(events, mode == "Deny" ? 0x40004F75u : 0x40004F74u, 100, "/usr/bin/sleep -x", sleep.Id.ToString()));
                    // A spared process must still be running once its event has been written.
                    Assert.False(sleep.HasExited);
                }
            }
            finally
            {
                // Kills the process if it survived, so no 60-second sleep outlives the test.
                if (!sleep.HasExited)
                    sleep.Kill();
            }
        }

        [Fact]
        public void ActionRunsScriptAndKillsItPastActionScriptTimeOut()
        {
            string events = EventDir();
            string dir = Path.Combine(Path.GetTempPath(), "srm-sc-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string script = Path.Combine(dir, "action.sh"), ran = Path.Combine(dir, "ran");
            // The script records its own PID ($$) and first argument, then exec replaces the shell
            // with sleep under that same PID. Gone can then check that exactly that process was
            // killed.
            File.WriteAllText(script, "#!/bin/sh\necho $$ $1 > " + ran + "\nexec sleep 30\n");
            // Without the execute bit the script could not be run directly.
            SysProcess.Start("chmod", "+x " + script).WaitForExit();
            // ActionScriptTimeOut (秒, アプリケーション設定) を 2 秒に
            var settings = (SettingsBase)typeof(ActionInfo).Assembly.GetType("Caltetix.HA.SystemResourceMonitor.OperationFunction.Properties.Settings")
                .GetProperty("Default").GetValue(null);
            // The settings object is reached by reflection on the assembly that holds ActionInfo.
            // With a 2-second timeout, the 30-second sleep is certain to exceed it.
            settings["ActionScriptTimeOut"] = 2;
            // SCRIPT_EXEC holds the script path followed by its argument.
            SrmEnv.Load("", SrmEnv.Monitor("psrw", "p1", Psrw + Cpu("<SCRIPT_EXEC>" + script + " arg1</SCRIPT_EXEC>")));

            Act(SrmEnv.Analyze(SrmEnv.Proc(4242, 1000, 100)));
            // スクリプトのタイムアウト
            Assert.NotNull(WaitEvent(events, 0x80004F70, 100, script, "arg1"));
            // By the time the timeout event appears the script has already written the file, so
            // the file holds "PID arg1".
            string[] pidArg = File.ReadAllText(ran).Split(' ');
            Assert.Equal("arg1", pidArg[1].Trim());
            // The recorded PID must disappear within Gone's roughly 10 s after the timeout.
            Assert.True(Gone(int.Parse(pidArg[0])));
        }
    }
}
