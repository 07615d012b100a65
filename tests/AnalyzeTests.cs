/*
 * Provides SrmEnv, which builds a fresh configuration the way the service loads it and runs single
 * analysis cycles. SrmEnv is also used by ActionTests. Load copies the etc/ policy files into a
 * new temp directory, writes clp.conf, points CLPXML_DIR at it and reinitialises Configuration and
 * ConfigurationFile. Proc and Sys build collected rows, Analyze wraps them as one collection
 * cycle, and Run invokes the operation. A detection comes back as the operation's
 * AnalyseException, not as a return value. AnalyzeTests feeds sequences of cycles after one Load
 * and checks the detections and the XML lists written under data/.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Caltetix.HA.MidBase.Core;
using Caltetix.HA.SystemResourceMonitor.CommonFunction;
using Caltetix.HA.SystemResourceMonitor.ConfigurationFileFunction;
using Caltetix.HA.SystemResourceMonitor.OperationFunction;
using Xunit;
using Tbl = Caltetix.HA.SystemResourceMonitor.ConfigurationFunction;
using Dao = Caltetix.HA.SystemResourceMonitor.ConfigurationFunction.Dao;

namespace Caltetix.Tests
{
    /// <summary>解析・対処のテスト環境: テスト用 clp.conf (ポリシーは etc/ のもの) をサービスと同じく読み込む</summary>
    internal static class SrmEnv
    {
        /// <summary>
        /// The test assembly's directory. Load goes two levels up from it to find etc/.
        /// </summary>
        static readonly string Bin = Path.GetDirectoryName(typeof(SrmEnv).Assembly.Location);

        /// <summary>Configuration.Init と ConfigurationFile.Load。戻り値は一時フォルダ (出力先は その data/)</summary>
        internal static string Load(string sra, string monitors)
        {
            // A new directory per Load means each test's data/ output starts empty.
            string dir = Path.Combine(Path.GetTempPath(), "srm-op-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(dir, "data"));
            foreach (string pol in Directory.GetFiles(Path.Combine(Bin, "..", "..", "etc"), "*.pol"))
                File.Copy(pol, Path.Combine(dir, Path.GetFileName(pol)));
            // MONITOR_INTERVAL 10 is the interval that the CHECK_TIME values in SystemLimitRules
            // are counted against.
            File.WriteAllText(Path.Combine(dir, "clp.conf"), "<?xml version=\"1.0\" encoding=\"UTF-8\"?><root><sra><OUTPUT_DATA_FILE_PATH>"
                + dir + "/data</OUTPUT_DATA_FILE_PATH><MONITOR_INTERVAL>10</MONITOR_INTERVAL>" + sra + "</sra><monitor>" + monitors + "</monitor></root>");
            // Set before Configuration.Init and ConfigurationFile.Load so that both take this
            // directory's clp.conf.
            Environment.SetEnvironmentVariable("CLPXML_DIR", dir);
            Configuration.Init();
            // A failed load stops the test here rather than in a later assertion.
            Assert.True(ConfigurationFile.Load());
            return dir;
        }

        /// <summary>監視リソース 1 つの設定 (parameters の中身)</summary>
        internal static string Monitor(string type, string name, string parameters)
        {
            // For example, Monitor("psrw", "p1", x) gives <psrw
            // name="p1"><parameters>x</parameters></psrw>.
            return "<" + type + " name=\"" + name + "\"><parameters>" + parameters + "</parameters></" + type + ">";
        }

        /// <summary>
        /// The dictionary uses WMI property names. CommandLine is built as "/usr/bin/" + name + "
        /// -x", for example "/usr/bin/app -x", which the NAME patterns are matched against. The
        /// default creationDate is the one the memory-leak test later passes to Dao Read.
        /// </summary>
        internal static Tbl.Process Proc(uint pid, ulong virtualSize, uint cpu, string name = "app", string creationDate = "20260101000000.000000+000")
        {
            var p = new Tbl.Process(new Dictionary<string, string> {
                { "ProcessId", pid.ToString() }, { "Name", name }, { "Caption", name }, { "CommandLine", "/usr/bin/" + name + " -x" },
                { "CreationDate", creationDate }, { "VirtualSize", virtualSize.ToString() }, { "HandleCount", "10" }, { "ThreadCount", "2" } }, "");
            // The full name, argument, CPU rate and same-name count are set as properties, not
            // taken from the dictionary.
            p.ProcessFullName = "/usr/bin/" + name;
            p.ProcessArgument = " -x";
            p.CPUUtilization = cpu;
            p.SameNameProcCount = 1;
            return p;
        }

        /// <summary>
        /// Memory is fixed at 100 of 1000 and swap use at 0. A pagingFiles value of 0 gives a
        /// machine with no paging file.
        /// </summary>
        internal static Tbl.OSystem Sys(uint cpu, ulong pagingFiles = 1000)
        {
            return new Tbl.OSystem(new Dictionary<string, string> {
                { "CPUUtilization", cpu.ToString() }, { "TotalVisibleMemorySize", "1000" }, { "MemoryCurrentSize", "100" },
                { "SizeStoredInPagingFiles", pagingFiles.ToString() }, { "SwapCurrentSize", "0" } }, DateTime.Now.ToString());
        }

        /// <summary>サービスの 1 周期分の解析: 収集結果 1 つを SRMOperationFactory.Analyze に渡す</summary>
        internal static AnalyseException Analyze(params ITable[] rows)
        {
            // Rows are sorted into tables by type, so one call may mix OSystem and Process rows.
            // Rows of any other type are dropped.
            var collects = new Dictionary<string, List<ITable>> {
                { TableName.OSystem.ToString(), rows.OfType<Tbl.OSystem>().Cast<ITable>().ToList() },
                { TableName.Process.ToString(), rows.OfType<Tbl.Process>().Cast<ITable>().ToList() } };
            return Run(SRMOperationFactory.Analyze(new List<CollectInfo> { new CollectInfo(DateTime.Now, collects) }));
        }

        /// <summary>
        /// Shared by analysis, disk collection and action operations.
        /// </summary>
        internal static AnalyseException Run(HA.MidBase.Provider.IOperation op)
        {
            Assert.NotNull(op);
            op.Invoke();
            // Any other exception fails the test, with the exception text as the message.
            Assert.True(op.Exception == null || op.Exception is AnalyseException, "" + op.Exception);
            // Returns null when nothing was detected.
            return op.Exception as AnalyseException;
        }
    }

    /// <summary>解析 (007 ファクトリ -> プラグインフレーム -> 008 のプロバイダ)</summary>
    [Collection("Configuration")]
    public class AnalyzeTests
    {
        const string Psrw = "<PROCESS><NAME>*</NAME></PROCESS>";

        [Fact]
        public void AnalyzeFlagsMemoryLeakAfterCheckCountGrowthsAndWritesAnalyzeList()
        {
            string dir = SrmEnv.Load("", SrmEnv.Monitor("psrw", "p1", Psrw
                + "<MEMORY_LEAK><MEMORY_LEAK_CHECK_COUNT>3</MEMORY_LEAK_CHECK_COUNT><MEMORY_LEAK_CHECK_RATE>10</MEMORY_LEAK_CHECK_RATE></MEMORY_LEAK>"));
            // With 1000 as the first value, 1100 and 1200 are only two maximum updates, so there
            // is no detection yet.
            foreach (ulong size in new ulong[] { 1000, 1100, 1200 })
                Assert.Null(SrmEnv.Analyze(SrmEnv.Proc(4242, size, 0)));
            // 1300 is the third update and 30% above 1000, which meets both CHECK_COUNT 3 and RATE
            // 10.
            AnalyseException found = SrmEnv.Analyze(SrmEnv.Proc(4242, 1300, 0));
            Assert.Equal("p1", found.AnalyzeResultDict[4242].ResourceName);
            // The stored record is looked up by PID, process name, creation date and monitor
            // resource name.
            Assert.True(new Dao.AnalyzeProcessInfo().Read(4242, "app", "20260101000000.000000+000", "p1").MemoryLeak.ErrorFlag);
            string list = Path.Combine(dir, "data", "hasrm_analyze_list.xml");
            string xml = File.ReadAllText(list);
            Assert.Contains("<PID>4242</PID>", xml);
            Assert.Contains("<MemoryLeak><ErrorFlag>True</ErrorFlag>", xml);
            // 他のプロセスがファイルを開いていて追記できなくても、それまでの記録は残る
            using (new FileStream(list, FileMode.Open, FileAccess.Read, FileShare.None))
                SrmEnv.Analyze(SrmEnv.Proc(4242, 1400, 0));
            // The earlier content must be left exactly as it was.
            Assert.Equal(xml, File.ReadAllText(list));
        }

        [Fact]
        public void AnalyzeListRollsToCabPastAnalyzeFileSize()
        {
            // ANALYZE_FILE_SIZE 1 with the list pre-filled with about 1.1 MB of padding puts the
            // list past the configured size before the first cycle.
            string data = Path.Combine(SrmEnv.Load("<ANALYZE_FILE_SIZE>1</ANALYZE_FILE_SIZE>", SrmEnv.Monitor("psrw", "p1", Psrw)), "data");
            string list = Path.Combine(data, "hasrm_analyze_list.xml");
            File.WriteAllText(list, "<?xml version=\"1.0\" encoding=\"utf-8\"?><hasrm_analyze_list>" + new string(' ', 1100000) + "</hasrm_analyze_list>");
            SrmEnv.Analyze(SrmEnv.Proc(4242, 1000, 0));
            // One cycle moves the old list into exactly one cab archive and starts a new, small
            // list.
            Assert.Single(Directory.GetFiles(data, "hasrm_analyze_list.xml.*.cab"));
            Assert.True(new FileInfo(list).Length < 100000);
        }

        [Fact]
        public void DiskAnalyzeFlagsRootWhenNoticeRateIsBelowItsUsedRate()
        {
            var root = new DriveInfo("/");
            // The used rate is computed the same way the check works, for example 40 GB used of
            // 100 GB gives 40.
            double used = (double)(root.TotalSize - root.TotalFreeSpace) / root.TotalSize * 100;
            // NOTICE_CHECK is 1, so the root must be more than 1% used for a notice to be
            // expected.
            Assert.True(used > 1);
            string dir = SrmEnv.Load("", SrmEnv.Monitor("sraw", "s1", "<DISKCAPACITY><mountpoint name=\"1\"><MOUNT_POINT>/</MOUNT_POINT>"
                + "<RATE><CHECK>ENABLE</CHECK><NOTICE_CHECK>1</NOTICE_CHECK><NOTICE_CHECK_COUNT>1</NOTICE_CHECK_COUNT><WARNING_CHECK>100</WARNING_CHECK></RATE>"
                + "</mountpoint></DISKCAPACITY>"));
            // 注意は NOTICE_CHECK_COUNT を超えた回 (2 回目) で検知する
            Assert.Null(DiskCycle());
            AnalyseException found = DiskCycle();
            // For mount points, DriveLetter holds the mount point itself.
            Assert.Equal("/", found.AnalyzeDiskCapacityResultList.Single().DriveLetter);
            string xml = File.ReadAllText(Path.Combine(dir, "data", "hasrm_diskcapacity_analyze_list.xml"));
            Assert.Contains("<MountPoint>/</MountPoint><ErrorFlag>1</ErrorFlag>", xml);
        }

        /// <summary>サービスと同じ: ディスク容量の収集、その結果で DiskAnalyze</summary>
        internal static AnalyseException DiskCycle()
        {
            // The collect operations store their rows first, and DiskMonCapacity().Enumerate reads
            // them back as DiskAnalyze's input, so this order is required.
            foreach (IDiskCollect collect in SRMOperationFactory.CollectDiskCapacity())
                SrmEnv.Run(collect);
            var collects = new Dictionary<string, List<ITable>> {
                { TableNameDiskCapacity.DiskMonCapacity.ToString(), new Dao.DiskMonCapacity().Enumerate().Cast<ITable>().ToList() } };
            return SrmEnv.Run(SRMOperationFactory.DiskAnalyze(new List<CollectInfo> { new CollectInfo(DateTime.Now, collects) }));
        }

        /// <summary>プロセスの規則: サンプル列 "仮想サイズ:CPU使用率" を 1 周期ずつ解析し、最後の周期で検知されるか</summary>
        [Theory]
        // メモリリーク: 最大値の更新回数は連続でなくても数える / 初回値からの増加率に届かなければ検知しない
        [InlineData("<MEMORY_LEAK><MEMORY_LEAK_CHECK_COUNT>3</MEMORY_LEAK_CHECK_COUNT><MEMORY_LEAK_CHECK_RATE>10</MEMORY_LEAK_CHECK_RATE></MEMORY_LEAK>", "1000:0 1100:0 1050:0 1200:0 1300:0", true)]
        [InlineData("<MEMORY_LEAK><MEMORY_LEAK_CHECK_COUNT>3</MEMORY_LEAK_CHECK_COUNT><MEMORY_LEAK_CHECK_RATE>10</MEMORY_LEAK_CHECK_RATE></MEMORY_LEAK>", "1000:0 1001:0 1002:0 1003:0", false)]
        [InlineData("<MEMORY_LEAK><MEMORY_LEAK_CHECK>DISABLE</MEMORY_LEAK_CHECK><MEMORY_LEAK_CHECK_COUNT>1</MEMORY_LEAK_CHECK_COUNT></MEMORY_LEAK>", "1000:0 5000:0", false)]
        // CPU負荷: CPU_LOAD_CHECK_RATE 以上が CPU_LOAD_CHECK_COUNT 回続けば検知 / 下回ると数え直し
        [InlineData("<CPU_LOAD><CPU_LOAD_CHECK_COUNT>2</CPU_LOAD_CHECK_COUNT><CPU_LOAD_CHECK_RATE>80</CPU_LOAD_CHECK_RATE></CPU_LOAD>", "0:90 0:80", true)]
        [InlineData("<CPU_LOAD><CPU_LOAD_CHECK_COUNT>2</CPU_LOAD_CHECK_COUNT><CPU_LOAD_CHECK_RATE>80</CPU_LOAD_CHECK_RATE></CPU_LOAD>", "0:90 0:79 0:90", false)]
        public void ProcessRules(string category, string samples, bool flagged)
        {
            // Each sample is "virtualSize:cpu", and only the result of the last cycle decides the
            // case.
            SrmEnv.Load("", SrmEnv.Monitor("psrw", "p1", Psrw + category));
            AnalyseException last = null;
            foreach (string s in samples.Split(' '))
            {
                string[] v = s.Split(':');
                last = SrmEnv.Analyze(SrmEnv.Proc(4242, ulong.Parse(v[0]), uint.Parse(v[1])));
            }
            // For "0:90 0:79 0:90" with count 2 and rate 80, 79 resets the run, so the final 90
            // makes only 1 and there is no detection. In "0:90 0:80", 80 equals the rate and
            // counts, reaching 2.
            Assert.Equal(flagged, last != null && last.AnalyzeResultDict.ContainsKey(4242));
        }

        /// <summary>監視対象の照合 (NAME の * は前方・後方・中間一致) と監視対象外プロセス</summary>
        [Theory]
        [InlineData("/usr/bin/app -x", "", true)]
        [InlineData("/usr/bin/app", "", false)]
        [InlineData("/usr/bin/a*", "", true)]
        [InlineData("*app -x", "", true)]
        [InlineData("*bin/app*", "", true)]
        [InlineData("app*", "", false)]
        [InlineData("*", "/usr/bin/app -x", false)]
        [InlineData("*", "app", false)]
        public void ProcessNamePatternAndIgnoreListSelectTargets(string pattern, string ignore, bool analyzed)
        {
            // Patterns are matched against the whole command line "/usr/bin/app -x":
            // "/usr/bin/app" misses the argument and "app*" misses the "/usr" prefix. An empty
            // ignore NAME excludes nothing, while an ignore entry equal to the command line or to
            // the name "app" removes the process.
            SrmEnv.Load("<IGNORE_PROCESS><list name=\"1\"><NAME>" + ignore + "</NAME></list></IGNORE_PROCESS>", SrmEnv.Monitor("psrw", "p1",
                "<PROCESS><NAME>" + pattern + "</NAME></PROCESS><CPU_LOAD><CPU_LOAD_CHECK_COUNT>1</CPU_LOAD_CHECK_COUNT><CPU_LOAD_CHECK_RATE>50</CPU_LOAD_CHECK_RATE></CPU_LOAD>"));
            // CPU 100 against rate 50 with count 1, so any process that is analyzed is detected.
            Assert.Equal(analyzed, SrmEnv.Analyze(SrmEnv.Proc(4242, 1000, 100)) != null);
        }

        /// <summary>システム: 使用率がしきい値以上の状態が CHECK_TIME (監視間隔 10 秒) 続けば検知、下回ると数え直し</summary>
        [Theory]
        [InlineData("90 90 90", 1000, true)]
        [InlineData("90 90 79 90 90", 1000, false)]
        [InlineData("90 90 79 90 90 80", 1000, true)]
        // スワップ: ページングファイルが無い (合計 0) マシンでは使用量 0 を超過としない
        [InlineData("0 0 0", 0, false)]
        public void SystemLimitRules(string cpuSamples, ulong pagingFiles, bool flagged)
        {
            // CHECK_TIME 20 with a 10-second interval needs three consecutive samples at or above
            // 80. "90 90 79 90 90" has only two after the reset, and the trailing 80 is the third.
            SrmEnv.Load("", SrmEnv.Monitor("sraw", "s1", "<SYSTEM_LIMIT><SYS_CPU_CHECK_RATE>80</SYS_CPU_CHECK_RATE><SYS_CPU_CHECK_TIME>20</SYS_CPU_CHECK_TIME>"
                + "<SYS_SWAP_CHECK_RATE>80</SYS_SWAP_CHECK_RATE><SYS_SWAP_CHECK_TIME>20</SYS_SWAP_CHECK_TIME></SYSTEM_LIMIT>"));
            AnalyseException last = null;
            foreach (string s in cpuSamples.Split(' '))
                last = SrmEnv.Analyze(SrmEnv.Sys(uint.Parse(s), pagingFiles));
            // In the paging-file case, swap use 0 of a total of 0 and CPU 0 must not raise the
            // system result.
            Assert.Equal(flagged, last != null && last.AnalyzeSystemResult);
        }
    }
}
