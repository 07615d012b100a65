/*
 * Tests the common functions: the WMI query wrapper and its exception, the OS and host names, and
 * the jobs that depend on the install path. The install-path jobs cannot run inside the test host,
 * so RunFromInstallBin writes a C# snippet into a fresh temp install, compiles it into bin/
 * against copies of the assemblies, runs it, and returns its standard output for the test to
 * parse. Each install-path test deletes its temp install afterwards. The control-file tests expect
 * the files to be created as .srmadmin_* entries in bin.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Caltetix.HA.SystemResourceMonitor.CommonFunction;
using Caltetix.HA.SystemResourceMonitor.WmiWrapper;
using Xunit;

namespace Caltetix.Tests
{
    /// <summary>CommonFunction (013): WMI wrapper, OS information, install path and control files</summary>
    public class CommonFunctionTests
    {
        /// <summary>
        /// Application.StartupPath is the folder of the command line's program: under dotnet test that is the
        /// SDK's TestHostNetFramework folder, which has no bin segment. So the install-path jobs run in a small
        /// program compiled into a temp install's bin/ (beside copies of the assemblies), as the installed
        /// programs run from bin/. Returns the program's output; the install folder is given back.
        /// </summary>
        static string RunFromInstallBin(string body, out string install)
        {
            // The GUID in "N" form makes every call use its own folder, so runs never share an
            // install.
            install = Path.Combine(Path.GetTempPath(), "srm-install-" + Guid.NewGuid().ToString("N"));
            string bin = Path.Combine(install, "bin");
            Directory.CreateDirectory(bin);
            string testBin = Path.GetDirectoryName(typeof(CommonFunctionTests).Assembly.Location);
            // The probe references only CommonFunction at compile time, and the other three
            // assemblies are copied so they resolve from bin when it runs.
            foreach (string dll in new[] { "Caltetix.HA.SystemResourceMonitor.CommonFunction.dll", "Caltetix.HA.MidBase.Util.dll",
                "Caltetix.HA.MidBase.Core.dll", "System.Management.dll" })
            {
                File.Copy(Path.Combine(testBin, dll), Path.Combine(bin, dll));
            }
            // The body is pasted into Main, with a using for CommonFunction, so callers write bare
            // statements.
            File.WriteAllText(Path.Combine(install, "probe.cs"),
                "using System; using Caltetix.HA.SystemResourceMonitor.CommonFunction;\n" +
                "class Probe { static void Main() {\n" + body + "\n} }\n");
            int rc;
            // The compiler's output becomes the assertion message, so a compile error shows up in
            // the test failure.
            string output = MidBaseTests.Run("mcs", "-out:" + Path.Combine(bin, "probe.exe") + " -r:" + Path.Combine(bin, "Caltetix.HA.SystemResourceMonitor.CommonFunction.dll")
                + " " + Path.Combine(install, "probe.cs"), out rc);
            Assert.True(rc == 0, output);
            // The probe is started from bin, so its startup path is the temp bin folder whose
            // parent is the install folder.
            output = MidBaseTests.Run("mono", Path.Combine(bin, "probe.exe"), out rc);
            Assert.True(rc == 0, output);
            return output;
        }

        [Fact]
        public void GetWmiListsThisMachinesProcesses()
        {
            var processes = Wmi.GetWmi("Win32_Process");

            // WmiObject values are strings, so the pid is compared as text, and Single fails if
            // the process is listed twice or not at all.
            var self = processes.Single(w => w.WmiObject["ProcessId"] == Process.GetCurrentProcess().Id.ToString());
            Assert.NotEqual("", self.WmiObject["Name"]);
            Assert.True(processes.Count > 1);
        }

        [Fact]
        public void GetWmiOfUnknownClassThrowsWmiExceptionWithClassAndStatus()
        {
            // Querying a class that does not exist must throw WmiException carrying the class name
            // and a status code, not return an empty list.
            var e = Assert.Throws<WmiException>(() => Wmi.GetWmi("Win32_NoSuchClass"));

            Assert.Equal("Win32_NoSuchClass", e.ClassName);
            Assert.Equal(0x80041002u, e.ErrorID); // WBEM_E_NOT_FOUND
            Assert.False(string.IsNullOrEmpty(e.ErrorMsg));
        }

        [Fact]
        public void GetOsNameAndHostNameAnswerFromWmi()
        {
            // The OS name must appear somewhere in the text of /etc/os-release.
            Assert.Contains(Common.GetOsName(), File.ReadAllText("/etc/os-release"));
            Assert.NotEqual("", Common.GetOsName());
            // The host name is compared ignoring case.
            Assert.Equal(Environment.MachineName, Common.GetHostName(), StringComparer.OrdinalIgnoreCase);
        }

        [Fact]
        public void GetInstallPathIsTheFolderAboveBin()
        {
            string install;
            string output = RunFromInstallBin("Console.Write(Common.GetInstallPath());", out install);
            try
            {
                // Exact equality means the returned path has no trailing separator.
                Assert.Equal(install, output);
            }
            finally
            {
                Directory.Delete(install, true);
            }
        }

        [Fact]
        public void EventControlCreatesFindsAndDeletesControlFilesInBin()
        {
            string install;
            // The probe creates a Start file for mon1 and a Flush file with an empty monitor name,
            // checks that the first exists, lists them, deletes the Start file, removes
            // everything, and lists again.
            string output = RunFromInstallBin(
                "var start = new EventControl(EventControlType.Start, \"mon1\"); start.CreateFile();\n" +
                "new EventControl(EventControlType.Flush, \"\").CreateFile();\n" +
                "Console.WriteLine(EventControl.EventControlFileExists(EventControlType.Start, \"mon1\"));\n" +
                "foreach (var e in EventControl.CheckEventControlFile()) Console.WriteLine(e.Type + \" \" + e.Monname + \" \" + e.isValid);\n" +
                "start.DeleteFile(); Console.WriteLine(start.IsDeleteFile());\n" +
                "EventControl.AllDeleteFile();\n" +
                "Console.WriteLine(EventControl.CheckEventControlFile()[0].Type);", out install);
            try
            {
                // Trim drops any carriage return left on a line, so the comparisons below see bare
                // text.
                string[] lines = output.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries).Select(l => l.Trim()).ToArray();
                Assert.Equal("True", lines[0]);
                // The Flush line has two spaces because its monitor name is empty, and the lines
                // are sorted because the listing order is not fixed.
                Assert.Equal(new[] { "Flush  True", "Start mon1 True" }, lines.Skip(1).Take(2).OrderBy(l => l));
                // After AllDeleteFile the listing still returns an entry, and its Type must be
                // Unknown.
                Assert.Equal(new[] { "True", "Unknown" }, lines.Skip(3));
                Assert.Empty(Directory.GetFiles(Path.Combine(install, "bin"), ".srmadmin_*"));
            }
            finally
            {
                Directory.Delete(install, true);
            }
        }

        [Fact]
        public void EventControlStopCancelsStartOfSameMonitor()
        {
            string install;
            // A Start and then a Stop for the same monitor are both written before they are
            // listed.
            string output = RunFromInstallBin(
                "new EventControl(EventControlType.Start, \"mon1\").CreateFile();\n" +
                "new EventControl(EventControlType.Stop, \"mon1\").CreateFile();\n" +
                "foreach (var e in EventControl.CheckEventControlFile()) Console.WriteLine(e.Type + \" \" + e.isValid);", out install);
            Directory.Delete(install, true);

            // Only the later Stop stays valid, and the Start it cancels is still listed but marked
            // invalid.
            Assert.Equal(new[] { "Start False", "Stop True" },
                output.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries).Select(l => l.Trim()).OrderBy(l => l));
        }
    }
}
