/*
 * Tests ConfigurationFile.Load by pointing CLPXML_DIR at a folder of XML files. The folder is
 * either the repository's etc or a temp folder built by Dir, holding a chosen sra section, a
 * policy with defaults and ranges, and empty monitor policies. The Load helper returns only the
 * text that the log files gained during the call, so tests can check warnings and errors. The
 * results are then read from ConfigurationFile's static members, which is why this class shares a
 * collection with the other environment tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Caltetix.HA.MidBase.Util;
using Caltetix.HA.SystemResourceMonitor.ConfigurationFileFunction;
using Xunit;

namespace Caltetix.Tests
{
    /// <summary>ConfigurationFileFunction (009): ConfigurationFile.Load through clpxml (CLPXML_DIR is process-wide,
    /// ConfigurationFile is static: one collection with the other environment tests).</summary>
    [Collection("Environment")]
    public class ConfigurationTests
    {
        /// <summary>
        /// These are the eight categories that every monitor loaded from the repository's etc must
        /// expose.
        /// </summary>
        static readonly string[] Categories = { "PROCESS", "MEMORY_LEAK", "FILE_LEAK", "THREAD_LEAK", "CPU_LOAD", "PROC_COUNT_LIMITED", "SYSTEM_LIMIT", "DISKCAPACITY" };

        /// <summary>Runs Load with CLPXML_DIR = dir and returns its result and what it appended to the logs.</summary>
        static bool Load(string dir, out string log)
        {
            // The log folder sits beside the folder that holds the util assembly.
            string logDir = Path.Combine(Path.GetDirectoryName(Path.GetDirectoryName(typeof(LogUtilCLP).Assembly.Location)), "log");
            Directory.CreateDirectory(logDir);
            // Remembers each existing log's length, so only text appended during this Load is
            // returned.
            var before = Directory.GetFiles(logDir, "*.log").ToDictionary(f => f, f => new FileInfo(f).Length);
            string saved = Environment.GetEnvironmentVariable("CLPXML_DIR");
            // CLPXML_DIR is process-wide, so it is restored in finally even when Load throws.
            Environment.SetEnvironmentVariable("CLPXML_DIR", dir);
            try
            {
                bool result = ConfigurationFile.Load();
                log = "";
                foreach (string file in Directory.GetFiles(logDir, "*.log"))
                {
                    string text = File.ReadAllText(file);
                    long start;
                    // For a log that already existed, the text is taken from its old length
                    // onward, with Math.Min keeping Substring in range if the file got shorter; a
                    // new log is taken whole. For example, 120 bytes before and 180 after yields
                    // the last 60 characters.
                    log += before.TryGetValue(file, out start) ? text.Substring((int)Math.Min(start, text.Length)) : text;
                }
                return result;
            }
            finally
            {
                Environment.SetEnvironmentVariable("CLPXML_DIR", saved);
            }
        }

        /// <summary>A temp CLPXML_DIR with the given clp.conf (null: none), a small sra.pol and empty sraw/psrw policies.</summary>
        static string Dir(string sra)
        {
            string dir = Path.Combine(Path.GetTempPath(), "srm-conf-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            if (sra != null)
            {
                // Adds one psrw monitor named p1 that watches every process, so
                // HaSrmAnalyzeConfigList has exactly one entry.
                File.WriteAllText(Path.Combine(dir, "clp.conf"),
                    "<root><sra>" + sra + "</sra><monitor><psrw name=\"p1\"><parameters><PROCESS><NAME>*</NAME></PROCESS></parameters></psrw></monitor></root>");
            }
            // The policy gives MONITOR_INTERVAL a default of 60 and a range of 1 to 3600,
            // ANALYZE_FILE_NUM a default of 7, a Deny default for ACTION_PROCESS, and
            // MEMORY_LEAK_CHECK_COUNT a default of 10.
            File.WriteAllText(Path.Combine(dir, "sra.pol"), "<root><policy><sra>"
                + "<MONITOR_INTERVAL><default>60</default><min>1</min><max>3600</max></MONITOR_INTERVAL>"
                + "<ANALYZE_FILE_NUM><default>7</default><min>1</min><max>100</max></ANALYZE_FILE_NUM>"
                + "<ACTION_PROCESS><MODE><default>Deny</default></MODE></ACTION_PROCESS>"
                + "</sra><MEMORY_LEAK><MEMORY_LEAK_CHECK_COUNT><default>10</default></MEMORY_LEAK_CHECK_COUNT></MEMORY_LEAK></policy></root>");
            File.WriteAllText(Path.Combine(dir, "sraw.pol"), "<root/>");
            File.WriteAllText(Path.Combine(dir, "psrw.pol"), "<root/>");
            return dir;
        }

        static string RepoEtc()
        {
            string dir = Path.GetDirectoryName(typeof(ConfigurationTests).Assembly.Location);
            // Walks up from the assembly folder until a parent holds etc/clp.conf.
            while (!File.Exists(Path.Combine(dir, "etc", "clp.conf")))
            {
                dir = Path.GetDirectoryName(dir);
            }
            return Path.Combine(dir, "etc");
        }

        [Fact]
        public void LoadReadsEtcWithBothMonitorsAndEveryCategory()
        {
            string log;
            // The captured log is the failure message, so a failed Load shows why.
            Assert.True(Load(RepoEtc(), out log), log);

            Assert.Equal("10", ConfigurationFile.HaSrmConfig.GetValue("MONITOR_INTERVAL"));
            Assert.Equal("ENABLE", ConfigurationFile.HaSrmConfig.GetOptionValue("DISKCAPACITY").GetValue("MONITOR_DISK_CAPACITY"));
            // Monitors appear in file order, sraw and then psrw, each given as name:type.
            Assert.Equal(new[] { "sraw:sraw", "psrw:psrw" },
                ConfigurationFile.HaSrmAnalyzeConfigList.Select(a => a.GetResourceName() + ":" + a.GetResourceType()));
            foreach (HaSrmAnalyze monitor in ConfigurationFile.HaSrmAnalyzeConfigList)
            {
                foreach (string category in Categories)
                {
                    Assert.NotNull(monitor.GetValue(category));
                }
                Assert.Equal("90", monitor.GetValue("SYSTEM_LIMIT").GetValue("SYS_CPU_CHECK_RATE"));
            }
            // Index 1 is the psrw monitor, from the order checked above.
            HaSrmAnalyze psrw = ConfigurationFile.HaSrmAnalyzeConfigList[1];
            Assert.Equal("*", psrw.GetValue("PROCESS").GetValue("NAME"));
            Assert.Equal("ERROR", psrw.GetValue("MEMORY_LEAK").GetActions("EVENTLOG_REPORT"));
            Assert.DoesNotContain("PROCESS_KILL", psrw.GetValue("MEMORY_LEAK").GetActionsKeyName());
            OptionValues mountpoint = ConfigurationFile.HaSrmAnalyzeConfigList[0].GetValue("DISKCAPACITY").GetMountpoint().Single();
            Assert.Equal("/", mountpoint.GetValue("MOUNT_POINT"));
            Assert.Equal("ENABLE", mountpoint.GetParameter("RATE", "CHECK"));
            // Only the configured "/" counts as contained, and "/proc" does not count even though
            // it lies below it.
            Assert.True(ConfigurationFile.IsContainDrive("/", "sraw"));
            Assert.False(ConfigurationFile.IsContainDrive("/proc", "sraw"));
            Assert.Equal(new[] { "psrw" }, ConfigurationFile.GetResourceListByConfiguration("psrw"));
            // No IGNORE_PROCESS entries in etc gives an empty name list, not null.
            Assert.Empty(ConfigurationFile.IgnoreProcessConfig.GetName());
            Assert.Equal(Caltetix.HA.SystemResourceMonitor.CommonFunction.ActionProcessMode.Deny, ConfigurationFile.ActionProcessConfig.Exclusion);
        }

        [Fact]
        public void ValueLeftOutTakesPolicyDefault()
        {
            // Only MONITOR_INTERVAL and IGNORE_PROCESS are given, so every other value must come
            // from the policy defaults.
            string dir = Dir("<MONITOR_INTERVAL>10</MONITOR_INTERVAL><IGNORE_PROCESS><list name=\"1\"><NAME>sshd</NAME></list></IGNORE_PROCESS>");
            string log;
            Assert.True(Load(dir, out log), log);
            Directory.Delete(dir, true);

            Assert.Equal("10", ConfigurationFile.HaSrmConfig.GetValue("MONITOR_INTERVAL"));
            // ANALYZE_FILE_NUM is absent from clp.conf, so it takes 7 from the policy.
            Assert.Equal("7", ConfigurationFile.HaSrmConfig.GetValue("ANALYZE_FILE_NUM"));
            Assert.Equal("10", ConfigurationFile.HaSrmAnalyzeConfigList.Single().GetValue("MEMORY_LEAK").GetValue("MEMORY_LEAK_CHECK_COUNT"));
            Assert.Equal(new[] { "sshd" }, ConfigurationFile.IgnoreProcessConfig.GetName());
            // Filling in an omitted value from the policy must not log a warning.
            Assert.DoesNotContain(" WARN ", log);
        }

        /// <summary>
        /// Each value falls back to the default of 60: "0" is below the minimum of 1, "3601" is
        /// above the maximum of 3600, and "ten" is not a number.
        /// </summary>
        [Theory]
        [InlineData("0", "too small")]
        [InlineData("3601", "too big")]
        [InlineData("ten", "invalid format")]
        public void ValueOutOfScopeTakesPolicyDefaultWithWarning(string value, string reason)
        {
            string dir = Dir("<MONITOR_INTERVAL>" + value + "</MONITOR_INTERVAL>");
            string log;
            Assert.True(Load(dir, out log), log);
            Directory.Delete(dir, true);

            Assert.Equal("60", ConfigurationFile.HaSrmConfig.GetValue("MONITOR_INTERVAL"));
            Assert.Contains(" WARN ", log);
            // The warning names the XML path and the rejected value, followed by the reason.
            Assert.Contains("/root/sra/MONITOR_INTERVAL = " + value, log);
            Assert.Contains(reason, log);
        }

        [Fact]
        public void MissingClpConfIsLoggedAsErrorAndKeepsLoadedConfiguration()
        {
            // The first Load succeeds and sets 20; the second, run after clp.conf is deleted,
            // fails.
            string dir = Dir("<MONITOR_INTERVAL>20</MONITOR_INTERVAL>");
            string log;
            Assert.True(Load(dir, out log), log);
            File.Delete(Path.Combine(dir, "clp.conf"));

            Assert.False(Load(dir, out log));
            Directory.Delete(dir, true);

            Assert.Contains(" ERROR ", log);
            Assert.Contains("clp.conf, API name : xmllib_load_config", log);
            // A failed Load keeps the values from the last successful one instead of resetting
            // them.
            Assert.Equal("20", ConfigurationFile.HaSrmConfig.GetValue("MONITOR_INTERVAL"));
        }
    }
}
