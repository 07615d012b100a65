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
        const string Psrw = "<PROCESS><NAME>*</NAME></PROCESS>";

        /// <summary>CPU負荷 1 回で検知する設定と、そのアクション</summary>
        static string Cpu(string actions)
        {
            return "<CPU_LOAD><CPU_LOAD_CHECK_COUNT>1</CPU_LOAD_CHECK_COUNT><CPU_LOAD_CHECK_RATE>50</CPU_LOAD_CHECK_RATE><actions>"
                + "<PRACTICE>ENABLE</PRACTICE><EVENTLOG_REPORT>ERROR</EVENTLOG_REPORT>" + actions + "</actions></CPU_LOAD>";
        }

        /// <summary>サービスと同じ: 検知結果を監視リソースごとに Action へ</summary>
        static void Act(AnalyseException found)
        {
            foreach (HaSrmAnalyze monitor in ConfigurationFile.HaSrmAnalyzeConfigList)
                SrmEnv.Run(SRMOperationFactory.Action(found.AnalyzeResultDict.Values.ToList(), found.AnalyzeSystemResult,
                    found.AnalyzeDiskResultList, found.AnalyzeDiskCapacityResultList, monitor));
        }

        /// <summary>Mono のローカルイベントログの置き場を新しくする</summary>
        static string EventDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "srm-ev-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + dir);
            return dir;
        }

        /// <summary>イベント (InstanceID はメッセージ番号の下位 16 ビット) が text を含んで書かれるのを待つ</summary>
        static string WaitEvent(string dir, int instanceId, string text, int tries = 100)
        {
            for (int i = 0; i < tries; i++, Thread.Sleep(200))
            {
                if (!Directory.Exists(dir))
                    continue;
                foreach (string file in Directory.GetFiles(dir, "*.log", SearchOption.AllDirectories))
                {
                    string entry = File.ReadAllText(file);
                    if (entry.Contains("InstanceID: " + instanceId) && entry.Contains(text))
                        return entry;
                }
            }
            return null;
        }

        /// <summary>プロセス (ゾンビを含まず) が無くなるのを待つ</summary>
        static bool Gone(int pid)
        {
            for (int i = 0; i < 50; i++, Thread.Sleep(200))
            {
                string cmdline = "/proc/" + pid + "/cmdline";
                if (!File.Exists(cmdline) || File.ReadAllText(cmdline).Length == 0)
                    return true;
            }
            return false;
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void ActionWritesEventOnlyWhenMonitorIsInForeground(bool foreground)
        {
            string events = EventDir();
            SrmEnv.Load("", SrmEnv.Monitor("psrw", "p1", Psrw + Cpu("")));
            Common.AddBackGround("p1", "psrw");
            foreach (string monitor in Common.GetIsBackGroundDict().Keys.ToList())
            {
                if (foreground) Common.BackGroundOff(monitor); else Common.BackGroundOn(monitor);
            }
            Act(SrmEnv.Analyze(SrmEnv.Proc(4242, 1000, 100)));
            // プロセスリソース異常 (0xC0004F86): 監視リソース名, 異常の種類, PID, パス
            string entry = WaitEvent(events, 0x4F86, "p1 cpu 4242 /usr/bin/app", foreground ? 100 : 10);
            Assert.Equal(foreground, entry != null);
        }

        /// <summary>PROCESS_KILL: ACTION_PROCESS の MODE が Deny なら一覧のものを、Allow なら一覧に無いものを止めない</summary>
        [Theory]
        [InlineData("Deny", "", true)]
        [InlineData("Deny", "sleep", false)]
        [InlineData("Allow", "sleep", true)]
        [InlineData("Allow", "", false)]
        public void ActionKillsFlaggedProcessAsActionProcessListAllows(string mode, string name, bool killed)
        {
            string events = EventDir();
            SysProcess sleep = SysProcess.Start("sleep", "60");
            try
            {
                SrmEnv.Load("<ACTION_PROCESS><MODE>" + mode + "</MODE><list name=\"1\"><NAME>" + name + "</NAME></list></ACTION_PROCESS>",
                    SrmEnv.Monitor("psrw", "p1", Psrw + Cpu("<PROCESS_KILL>ENABLE</PROCESS_KILL>")));
                // 収集と同じく WMI (Win32_Process) のプロセス名と起動日時: 対処はこれで PID の使い回しを見分ける
                ManagementBaseObject wmi = new ManagementClass("Win32_Process").GetInstances().Cast<ManagementBaseObject>()
                    .Single(o => o["ProcessId"].ToString() == sleep.Id.ToString());
                Act(SrmEnv.Analyze(SrmEnv.Proc((uint)sleep.Id, 1000, 100, wmi["Name"].ToString(), wmi["CreationDate"].ToString())));
                if (killed)
                {
                    Assert.True(sleep.WaitForExit(40000));
                    Assert.NotNull(WaitEvent(events, 0x4F6E, "/usr/bin/sleep -x " + sleep.Id));
                }
                else
                {
                    Assert.NotNull(WaitEvent(events, mode == "Deny" ? 0x4F75 : 0x4F74, "/usr/bin/sleep -x " + sleep.Id));
                    Assert.False(sleep.HasExited);
                }
            }
            finally
            {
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
            File.WriteAllText(script, "#!/bin/sh\necho $$ $1 > " + ran + "\nexec sleep 30\n");
            SysProcess.Start("chmod", "+x " + script).WaitForExit();
            // ActionScriptTimeOut (秒, アプリケーション設定) を 2 秒に
            var settings = (SettingsBase)typeof(ActionInfo).Assembly.GetType("Caltetix.HA.SystemResourceMonitor.OperationFunction.Properties.Settings")
                .GetProperty("Default").GetValue(null);
            settings["ActionScriptTimeOut"] = 2;
            SrmEnv.Load("", SrmEnv.Monitor("psrw", "p1", Psrw + Cpu("<SCRIPT_EXEC>" + script + " arg1</SCRIPT_EXEC>")));

            Act(SrmEnv.Analyze(SrmEnv.Proc(4242, 1000, 100)));
            // スクリプトのタイムアウト (0x80004F70)
            Assert.NotNull(WaitEvent(events, 0x4F70, script + " arg1"));
            string[] pidArg = File.ReadAllText(ran).Split(' ');
            Assert.Equal("arg1", pidArg[1].Trim());
            Assert.True(Gone(int.Parse(pidArg[0])));
        }
    }
}
