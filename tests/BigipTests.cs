/*
 * Runs the load balancer tool's Main in-process through reflection against a local bigip.exe
 * server started under mono. For each call, Run builds a temp CLPXML_DIR with clp.conf, empty
 * policy files, a service file under scm and a clpjra_lbadmin.bat script that prints the load. It
 * then sets CLPXML_DIR, SCM_DIR and ComSpec and captures console output. Afterwards it restores
 * the console and the variables, kills the server and returns the exit code together with Main's
 * output and the server's output. Tests assert on the exit code, on Main's error text and on the
 * request lines the server prints.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

namespace Caltetix.Tests
{
    /// <summary>clpjra_bigip (001): BigipMain.Main against the BIG-IP stand-in (stubs/bigip).
    /// Environment variables are process-wide, so the tests share one collection.</summary>
    [Collection("Environment")]
    public class BigipTests
    {
        /// <summary>
        /// bigip.exe is expected next to the test assembly, and stubs/ two levels above it.
        /// </summary>
        static readonly string TestBin = Path.GetDirectoryName(typeof(BigipTests).Assembly.Location);

        // BigipMain speaks http only on port 80 or 8080: a free loopback address with port 8080.
        static string FreeLoopbackAddress()
        {
            Random random = new Random();
            while (true)
            {
                // Each of the last three octets is between 1 and 254, so every run gets its own
                // loopback address, and an earlier server still holding 8080 elsewhere does not
                // collide.
                IPAddress addr = new IPAddress(new byte[] { 127, (byte)random.Next(1, 255), (byte)random.Next(1, 255), (byte)random.Next(1, 255) });
                try
                {
                    // Binding and releasing shows the port is free on that address. A
                    // SocketException retries with another address.
                    TcpListener l = new TcpListener(addr, 8080);
                    l.Start();
                    l.Stop();
                    return addr.ToString();
                }
                catch (SocketException) { }
            }
        }

        /// <summary>Runs Main(args) with a temp CLPXML_DIR / SCM_DIR (a node entry for server, default this host)
        /// and the stand-in (password "secret", 2 connections); returns the exit code, Main's output and the
        /// stand-in's output.</summary>
        static int Run(string[] args, string password, string cmdpath, out string output, out string bigip, string server = null, string load = "30")
        {
            string dir = Path.Combine(Path.GetTempPath(), "bigip-" + Guid.NewGuid());
            string addr = FreeLoopbackAddress();
            Directory.CreateDirectory(Path.Combine(dir, "scm"));
            // The password is stored as uppercase hex of its ASCII bytes, for example "secret"
            // becomes 736563726574.
            string hex = BitConverter.ToString(Encoding.ASCII.GetBytes(password)).Replace("-", "");
            // server defaults to this host's name so the tool finds its own node at 127.0.0.1.
            // cmdpath is the recovery command that the disable test checks.
            File.WriteAllText(Path.Combine(dir, "clp.conf"),
                "<root><jra><lb><bigip><mgmtip>" + addr + "</mgmtip><port>8080</port><user>admin</user>"
                + "<passwd>" + hex + "</passwd><nodeipaddr><list name=\"1\"><servername>" + (server ?? Dns.GetHostName())
                + "</servername><ip>127.0.0.1</ip></list></nodeipaddr></bigip></lb></jra>"
                + "<lb><manage><separate><sessioninterval>100</sessioninterval></separate></manage></lb>"
                + "<monitor><jraw name=\"jraw1\"><parameters><lb><bigip><check>1</check><cmdpath>" + cmdpath
                + "</cmdpath><timeout>20</timeout></bigip><memory><perf><check>1</check></perf></memory></lb>"
                + "</parameters></jraw></monitor></root>");
            File.WriteAllText(Path.Combine(dir, "jra.pol"), "<root/>");
            File.WriteAllText(Path.Combine(dir, "jraw.pol"), "<root/>");
            // PathName points at a clpjrasvc.exe path inside dir. Only the service file itself is
            // written.
            File.WriteAllText(Path.Combine(dir, "scm", "clpjra.service"),
                "DisplayName=clpjra\nPathName=\"" + Path.Combine(dir, "clpjrasvc.exe") + "\"\n");
            string bat = Path.Combine(dir, "clpjra_lbadmin.bat");
            // Prints 'The percent of the load is "LOAD"'. The weight test varies LOAD.
            File.WriteAllText(bat, "#!/bin/sh\necho \"The percent of the load is \\\"" + load + "\\\"\"\n");
            Process.Start("chmod", "+x " + bat).WaitForExit();
            string[] names = { "CLPXML_DIR", "SCM_DIR", "ComSpec" };
            // Saved values are put back in finally, because these variables are process-wide.
            string[] saved = Array.ConvertAll(names, Environment.GetEnvironmentVariable);
            Environment.SetEnvironmentVariable("CLPXML_DIR", dir);
            Environment.SetEnvironmentVariable("SCM_DIR", Path.Combine(dir, "scm"));
            // Commands the tool runs through ComSpec go to the stubs/cmd script.
            Environment.SetEnvironmentVariable("ComSpec", Path.GetFullPath(Path.Combine(TestBin, "..", "..", "stubs", "cmd")));

            StringBuilder standIn = new StringBuilder();
            ManualResetEvent listening = new ManualResetEvent(false);
            // Server arguments: port 8080, user admin, password "secret", 2 connections, and the
            // chosen address.
            Process p = new Process { StartInfo = new ProcessStartInfo("mono",
                "\"" + Path.Combine(TestBin, "bigip.exe") + "\" 8080 admin secret 2 " + addr)
                { UseShellExecute = false, RedirectStandardOutput = true } };
            // The handler runs on another thread, hence the lock. The first output line signals
            // that the server is up.
            p.OutputDataReceived += (s, e) => { lock (standIn) { standIn.AppendLine(e.Data); } listening.Set(); };
            p.Start();
            p.BeginOutputReadLine();
            // Waits up to 10 s. On a timeout Main runs anyway.
            listening.WaitOne(10000);

            TextWriter console = Console.Out;
            StringWriter writer = new StringWriter();
            Console.SetOut(writer);
            int rc;
            try
            {
                // Main is found by name in the clpjra_bigip assembly and returns the exit code as
                // an int.
                rc = (int)Type.GetType("Caltetix.BigipMain, clpjra_bigip").GetMethod("Main").Invoke(null, new object[] { args });
            }
            finally
            {
                // Restoring the console and environment and killing the server happen even if Main
                // throws.
                Console.SetOut(console);
                for (int i = 0; i < names.Length; i++)
                {
                    Environment.SetEnvironmentVariable(names[i], saved[i]);
                }
                p.Kill();
                p.WaitForExit();
            }
            output = writer.ToString();
            bigip = standIn.ToString();
            Directory.Delete(dir, true);
            return rc;
        }

        [Fact]
        public void EnableSetsThisHostsNodeEnabled()
        {
            string output, bigip;
            Assert.Equal(0, Run(new[] { "enable" }, "secret", "", out output, out bigip));
            // enable must send an enabled state for this host's node address.
            Assert.Contains("set_session_enabled_state node_addresses=[127.0.0.1] states=[STATE_ENABLED]", bigip);
        }

        [Fact]
        public void DisableWaitsForNoConnectionsThenRunsRecoveryCommand()
        {
            string mark = Path.Combine(Path.GetTempPath(), "bigip-recovered-" + Guid.NewGuid());
            string output, bigip;
            // The recovery command is "touch mark", so the mark file shows that it ran.
            Assert.Equal(0, Run(new[] { "disable" }, "secret", "touch " + mark, out output, out bigip));
            Assert.Contains("states=[STATE_DISABLED]", bigip);
            // The server first reports 2 connections, then 0. The tool has to keep polling until
            // it sees 0.
            Assert.Contains("current_connections=[2]", bigip);
            Assert.Contains("current_connections=[0]", bigip);
            Assert.True(File.Exists(mark));
            File.Delete(mark);
        }

        [Theory]
        [InlineData("30", 70)]
        [InlineData("27.3%", 73)]
        public void WeightSetsRatioToHundredMinusLoad(string load, int ratio)
        {
            string output, bigip;
            // For example, "27.3%" gives 100 − 27.3 = 72.7, which is sent as ratio 73. "30" gives
            // 70.
            Assert.Equal(0, Run(new[] { "weight" }, "secret", "", out output, out bigip, load: load));
            Assert.Contains("set_ratio node_addresses=[127.0.0.1] ratios=[" + ratio + "]", bigip);
        }

        [Fact]
        public void BadArgumentsOrPasswordEndInErrorAndExitOne()
        {
            string output, bigip;
            // No arguments end with code [1], and an unknown operation "stop" also fails.
            Assert.Equal(1, Run(new string[0], "secret", "", out output, out bigip));
            Assert.Contains("Error: Failed to operate clpjra_bigip.[1]", output);
            Assert.Equal(1, Run(new[] { "stop" }, "secret", "", out output, out bigip));
            Assert.Contains("Error: Failed to operate clpjra_bigip.", output);
            // A wrong password is rejected with 401 by the server and ends with code [99].
            Assert.Equal(1, Run(new[] { "enable" }, "wrong", "", out output, out bigip));
            Assert.Contains("Error: Failed to operate clpjra_bigip.[99]", output);
            Assert.Contains("401 POST", bigip);
            // no node entry for this host
            Assert.Equal(1, Run(new[] { "enable" }, "secret", "", out output, out bigip, "otherhost"));
            // With only "otherhost" configured, this host has no node entry, which ends with code
            // [5].
            Assert.Contains("Error: Failed to operate clpjra_bigip.[5]", output);
        }
    }
}
