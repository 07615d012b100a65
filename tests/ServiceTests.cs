/*
 * Runs the admin command and the monitoring service as separate processes from a temp install. The
 * constructor copies the built assemblies, native libraries and clpsra executables into bin,
 * copies the repository policies into etc, writes a clp.conf with a one-second interval and two
 * monitors, and registers the service through the scm-register script. Run gives children their
 * own SCM folder and event log location and removes CLPXML_DIR from their environment. State reads
 * the service state file, and Dispose shuts the service down if it is still running before
 * deleting the install.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace Caltetix.Tests
{
    /// <summary>
    /// clpsraadmin (005) と監視サービス clpsrasvc (014) を、利用者と同じく一時インストールの bin/ から
    /// SCM スタンドイン経由で動かすテスト (環境変数は子プロセスにだけ渡す)。
    /// </summary>
    public class ServiceTests : IDisposable
    {
        const string DisplayName = "System Resource Agent";
        /// <summary>
        /// Each instance gets its own install folder, so no two tests share service state or logs.
        /// </summary>
        readonly string install = Path.Combine(Path.GetTempPath(), "srm-svc-" + Guid.NewGuid().ToString("N"));

        public ServiceTests()
        {
            string testBin = Path.GetDirectoryName(typeof(ServiceTests).Assembly.Location);
            string bin = Path.Combine(install, "bin"), etc = Path.Combine(install, "etc");
            Directory.CreateDirectory(bin);
            Directory.CreateDirectory(etc);
            // Copies only the product assemblies, native .so libraries, the two system assemblies
            // and the clpsra executables.
            foreach (string file in Directory.GetFiles(testBin).Where(f => Path.GetFileName(f).StartsWith("Caltetix.HA.")
                || f.EndsWith(".so") || f.EndsWith("System.Management.dll") || f.EndsWith("System.ServiceProcess.dll")
                || Path.GetFileName(f).StartsWith("clpsra")))
            {
                File.Copy(file, Path.Combine(bin, Path.GetFileName(file)));
            }
            // The repository's etc sits two folders above the test output folder.
            string repoEtc = Path.Combine(testBin, "..", "..", "etc");
            foreach (string pol in Directory.GetFiles(repoEtc, "*.pol"))
            {
                File.Copy(pol, Path.Combine(etc, Path.GetFileName(pol)));
            }
            // A one-second MONITOR_INTERVAL makes the service cycle quickly, with one sraw monitor
            // and one psrw monitor that watches every process.
            File.WriteAllText(Path.Combine(etc, "clp.conf"), "<root><sra><MONITOR_INTERVAL>1</MONITOR_INTERVAL></sra><monitor>"
                + "<sraw name=\"sraw1\"><parameters/></sraw><psrw name=\"psrw1\"><parameters><PROCESS><NAME>*</NAME></PROCESS></parameters></psrw>"
                + "</monitor></root>");
            int rc;
            // Registers the service clpsra under its display name with the path to clpsrasvc.exe,
            // using the test's SCM folder.
            Run(Path.Combine(testBin, "..", "..", "stubs", "scm-register"), "clpsra \"" + DisplayName + "\" " + Path.Combine(bin, "clpsrasvc.exe"), out rc);
            Assert.Equal(0, rc);
        }

        public void Dispose()
        {
            // The service is shut down only if it is still running, so a test that failed mid-way
            // leaves no service behind.
            if (State() != "Stopped")
            {
                int rc;
                Admin("-c shutdown", out rc);
            }
            Directory.Delete(install, true);
        }

        string Run(string file, string args, out int exitCode)
        {
            ProcessStartInfo psi = new ProcessStartInfo(file, args) { UseShellExecute = false, RedirectStandardOutput = true };
            psi.EnvironmentVariables["SCM_DIR"] = Path.Combine(install, "scm");
            psi.EnvironmentVariables["MONO_EVENTLOG_TYPE"] = "local:" + Path.Combine(install, "eventlog");
            // Removing CLPXML_DIR makes the children look for configuration themselves instead of
            // using a value left by another test.
            psi.EnvironmentVariables.Remove("CLPXML_DIR");
            using (Process p = Process.Start(psi))
            {
                string output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                exitCode = p.ExitCode;
                return output;
            }
        }

        string Admin(string args, out int exitCode)
        {
            return Run("mono", Path.Combine(install, "bin", "clpsraadmin.exe") + " " + args, out exitCode);
        }

        string State()
        {
            string file = Path.Combine(install, "scm", "clpsra.state");
            // A missing state file means the service was never started or has stopped.
            return File.Exists(file) ? File.ReadAllText(file) : "Stopped";
        }

        string ServiceLog()
        {
            return File.ReadAllText(Path.Combine(install, "log", "clpsrasvc.log"));
        }

        /// <summary>
        /// Every case prints the usage text and leaves the service stopped; -h succeeds with no
        /// error prefix, and each malformed command exits with 1 and "Invalid command format.".
        /// </summary>
        [Theory]
        [InlineData("-h", 0, "")]
        [InlineData("-h -c boot", 0, "")]
        [InlineData("", 1, "Invalid command format.")]
        [InlineData("-c start", 1, "Invalid command format.")]
        [InlineData("-c stop -m", 1, "Invalid command format.")]
        [InlineData("-x", 1, "Invalid command format.")]
        [InlineData("-c start -m a -m b", 1, "Invalid command format.")]
        public void AdminCommandLineRules(string args, int expected, string error)
        {
            int rc;
            string output = Admin(args, out rc);

            Assert.Equal(expected, rc);
            Assert.StartsWith(error, output);
            Assert.Contains("-c boot               Starts " + DisplayName + ".", output);
            Assert.Equal("Stopped", State());
        }

        [Fact]
        public void BootCyclesThroughTheFactoryAndAnswersEachControlFileUntilShutdown()
        {
            int rc;
            // Boot must leave the service running and the boot control file consumed.
            Admin("-c boot", out rc);
            Assert.Equal(0, rc);
            Assert.Equal("Running", State());
            Assert.False(File.Exists(Path.Combine(install, "bin", ".srmadmin_boot")));

            // 1 周期: 収集 -> 解析 (解析が監視リストを出す) -> 対処。このマシンの値 (テスト自身のプロセス, 物理メモリ)
            string data = Path.Combine(install, "data"), list = Path.Combine(data, "hasrm_monitor_list.xml");
            // Polls up to 60 times at 500 ms each, about 30 seconds, until the disk capacity list
            // shows that a full cycle has run.
            for (int i = 0; i < 60 && !File.Exists(Path.Combine(data, "hasrm_diskcapacity_monitor_list.xml")); i++)
            {
                Thread.Sleep(500);
            }
            string monitor = File.ReadAllText(list);
            Assert.Contains("<PID>" + Process.GetCurrentProcess().Id + "</PID>", monitor);
            // The first line of /proc/meminfo is the total memory, and its second field is the
            // number of kB.
            string memTotal = File.ReadLines("/proc/meminfo").First().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)[1];
            Assert.Contains("<TotalVisibleMemorySize>" + memTotal + "</TotalVisibleMemorySize>", monitor);
            Assert.Contains("<DriveLetter>/</DriveLetter>", File.ReadAllText(Path.Combine(data, "hasrm_diskcapacity_monitor_list.xml")));
            Assert.True(File.Exists(Path.Combine(data, "hasrm_analyze_list.xml")));

            // Starting and then stopping psrw1 must each succeed and be logged by the service as
            // turning background off and on again.
            Admin("-c start -m psrw1", out rc);
            Assert.Equal(0, rc);
            Assert.Contains("BackGround Off (psrw1)", ServiceLog());
            Admin("-c stop -m psrw1", out rc);
            Assert.Equal(0, rc);
            Assert.Contains("BackGround On (psrw1)", ServiceLog());

            // Splitting on "<Monitor>" gives one more piece than there are entries, so a larger
            // count after the flush shows that the flush added entries.
            int monitors = File.ReadAllText(list).Split(new[] { "<Monitor>" }, StringSplitOptions.None).Length;
            Admin("-c flush", out rc);
            Assert.Equal(0, rc);
            Assert.True(File.ReadAllText(list).Split(new[] { "<Monitor>" }, StringSplitOptions.None).Length > monitors);

            // reload は clpsraadmin に無いので制御ファイルを直接置く
            string reload = Path.Combine(install, "bin", ".srmadmin_reload");
            File.WriteAllText(reload, "");
            // Polls for up to about 30 seconds until the service consumes the reload file.
            for (int i = 0; i < 60 && File.Exists(reload); i++)
            {
                Thread.Sleep(500);
            }
            Assert.False(File.Exists(reload));

            Admin("-c shutdown", out rc);
            Assert.Equal(0, rc);
            Assert.Equal("Stopped", State());
            // Shutdown must leave no control files behind in bin.
            Assert.Empty(Directory.GetFiles(Path.Combine(install, "bin"), ".srmadmin_*"));

            // With the service stopped, a start request exits with 1 and the admin log says the
            // service is not running.
            Admin("-c start -m psrw1", out rc);
            Assert.Equal(1, rc);
            Assert.Contains(DisplayName + " is not running.", File.ReadAllText(Path.Combine(install, "log", "clpsraadmin.log")));
        }
    }
}
