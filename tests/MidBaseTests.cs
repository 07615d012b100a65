/*
 * Tests MidBase one job at a time: cabinet creation checked by an external extractor, the
 * OperationBase life cycle (synchronous, asynchronous and cancelled) through SampleOperation,
 * plugin discovery by ModuleManager, logon-user role queries, and DAO create, read, update and
 * truncate on a sample table. Run is internal so other test classes use it to start a tool and
 * capture its standard output and exit code. Tests that call Configuration.Init live in a separate
 * class in the "Configuration" collection, because Configuration is static.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Caltetix.HA.MidBase.Core;
using Caltetix.HA.MidBase.Provider;
using Caltetix.HA.MidBase.Util;
using Xunit;

namespace Caltetix.Tests
{
    /// <summary>MidBase (002 Util, 003 Core, 010 Provider) の仕事ごとのテスト</summary>
    public class MidBaseTests
    {
        internal static string Run(string file, string args, out int exitCode)
        {
            // Standard output is read to the end before WaitForExit, so a child that fills the
            // pipe cannot block while the test waits for it to exit.
            var p = Process.Start(new ProcessStartInfo(file, args) { UseShellExecute = false, RedirectStandardOutput = true });
            string output = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            exitCode = p.ExitCode;
            return output;
        }

        [Fact]
        public void CreateCabMakesCabinetThatCabextractUnpacksToSameBytes()
        {
            string dir = Path.Combine(Path.GetTempPath(), "midbase-cab-" + Guid.NewGuid());
            Directory.CreateDirectory(dir);
            try
            {
                // 150 KB: 5 CFDATA blocks, random (stored) and text (compressed) parts
                byte[] data = new byte[150000];
                // The fixed seed makes the random half identical on every run, and the repeating
                // alphabet fills the second half.
                new Random(1).NextBytes(data);
                for (int i = 75000; i < data.Length; i++)
                    data[i] = (byte)('a' + i % 26);
                string file = Path.Combine(dir, "sample.log"), cab = Path.Combine(dir, "sample.cab");
                File.WriteAllBytes(file, data);

                new CreateCabFile().CreateCab(file, cab);

                int rc;
                // The -t option only tests the cabinet's integrity, and the tool must report no
                // errors and exit with 0.
                Assert.Contains("All done, no errors", Run("cabextract", "-t " + cab, out rc));
                Assert.Equal(0, rc);
                Run("cabextract", "-q -d " + Path.Combine(dir, "out") + " " + cab, out rc);
                // The extracted file must match the original byte for byte, across both the random
                // and the repeating halves.
                Assert.Equal(data, File.ReadAllBytes(Path.Combine(dir, "out", "sample.log")));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void CreateCabOfMissingFileThrowsWithOpenSourceCode()
        {
            var e = Assert.Throws<CreateCabException>(() =>
                new CreateCabFile().CreateCab("/nonexistent/midbase.log", Path.Combine(Path.GetTempPath(), "midbase-none.cab")));
            // The exception's Message is the bare code string, compared exactly.
            Assert.Equal("1", e.Message);
        }

        class SampleOperation : OperationBase
        {
            public Action Work;
            /// <summary>
            /// Worker runs whatever delegate the test assigns, so each test chooses the behaviour
            /// being checked.
            /// </summary>
            protected override void Worker() { Work(); }
        }

        [Fact]
        public void InvokeRecordsWorkerException()
        {
            var op = new SampleOperation { Work = () => { throw new InvalidOperationException(); } };
            // Invoke does not rethrow: the worker's exception is recorded and the operation still
            // counts as completed.
            op.Invoke();
            Assert.True(op.IsCompleted);
            Assert.IsType<InvalidOperationException>(op.Exception);
        }

        [Fact]
        public void InvokeAsyncThenWaitAsyncCompletes()
        {
            bool ran = false;
            var op = new SampleOperation { Work = () => { Thread.Sleep(200); ran = true; } };
            op.InvokeAsync();
            // WaitAsync blocks until the 200 ms worker has finished, so ran is already set when it
            // returns.
            op.WaitAsync();
            Assert.True(ran && op.IsCompleted && !op.IsBusy);
            Assert.Null(op.Exception);
        }

        [Fact]
        public void CancelAsyncAbortsLongWorker()
        {
            var op = new SampleOperation { Work = () => Thread.Sleep(60000) };
            op.InvokeAsync();
            // Cancelling aborts the sleeping worker's thread, WaitAsync(10) bounds the wait, and
            // the abort is recorded as the operation's exception.
            op.CancelAsync();
            op.WaitAsync(10);
            Assert.True(op.IsCompleted);
            Assert.IsType<ThreadAbortException>(op.Exception);
        }

        public class SampleProvider : ProviderBase
        {
            /// <summary>
            /// The static counter is raised with Interlocked, so it counts every instance made on
            /// any thread.
            /// </summary>
            public static int Created;
            public SampleProvider() { Interlocked.Increment(ref Created); }
        }

        [Fact]
        public void ModuleManagerFindsProviderInDllBesideItOnce()
        {
            // Two lookups must yield the same instance and only one constructor call, so
            // ModuleManager creates each provider once and reuses it.
            var first = ModuleManager.Instance.GetModules<IProvider>().OfType<SampleProvider>().ToList();
            var second = ModuleManager.Instance.GetModules<IProvider>().OfType<SampleProvider>().ToList();
            Assert.Single(first);
            Assert.Same(first[0], second.Single());
            Assert.Equal(1, SampleProvider.Created);
        }

        [Fact]
        public void LogOnUserAnswersRoleQuestions()
        {
            int rc;
            // The user counts as an administrator exactly when id lists root among the user's
            // group names.
            bool inRootGroup = Run("id", "-Gn", out rc).Split().Contains("root");
            Assert.Equal(Environment.UserName, LogOnUser.GetLogOnUserName());
            Assert.Equal(inRootGroup, LogOnUser.IsAdministrator());
            Assert.False(LogOnUser.IsGuest());
        }
    }

    [Serializable]
    public class MidBaseSampleTable : TableBase
    {
        public int Value;
    }

    /// <summary>
    /// No members: all data access comes from DaoBase for the sample table.
    /// </summary>
    public class MidBaseSampleDao : DaoBase<MidBaseSampleTable>
    {
    }

    /// <summary>Configuration は静的: Init を呼ぶテストはこのコレクションにまとめる</summary>
    [Collection("Configuration")]
    public class MidBaseConfigurationTests
    {
        [Fact]
        public void DaoCreatesReadsUpdatesEnumeratesTruncates()
        {
            // アプリケーションフォルダにネイティブライブラリ (.dll) があっても Init は最後まで読む
            string native = Path.Combine(Path.GetDirectoryName(typeof(Configuration).Assembly.Location), "midbase-native.dll");
            // Writes a small file with a .dll name beside the assembly, and deletes it in finally
            // so no other test meets it.
            File.WriteAllBytes(native, new byte[] { 0x7f, (byte)'E', (byte)'L', (byte)'F', 2, 1, 1, 0 });
            try
            {
                Configuration.Init();
            }
            finally
            {
                File.Delete(native);
            }
            var dao = new MidBaseSampleDao();
            var row = new MidBaseSampleTable { Value = 1 };
            dao.Create(row);
            // Create assigns the row's Identifier, which Read then uses to fetch it back.
            Assert.Equal(1, dao.Read(row.Identifier).Value);
            row.Value = 2;
            dao.Update(row);
            dao.Create(new MidBaseSampleTable { Value = 3 });
            // The values are sorted because Enumerate's order is not relied on.
            Assert.Equal(new[] { 2, 3 }, dao.Enumerate().Select(t => t.Value).OrderBy(v => v));
            dao.Truncate();
            Assert.Empty(dao.Enumerate());
            // After Truncate, reading a removed identifier returns null rather than throwing.
            Assert.Null(dao.Read(row.Identifier));
        }

        [Fact]
        public void DaoBeforeInitThrowsConfigurationNotInit()
        {
            // Init 済みかどうかはテストの順で変わるので、定義情報を持たない新しい AppDomain で確かめる
            AppDomain domain = AppDomain.CreateDomain("midbase-noinit", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                // MakeDao runs inside the other domain and reports back through SetData, since the
                // two domains do not share statics.
                domain.DoCallBack(MakeDao);
                // GetData returns null if nothing was thrown, and then this comparison fails.
                Assert.Equal(true, domain.GetData("thrown"));
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        static void MakeDao()
        {
            try
            {
                new MidBaseSampleDao();
            }
            catch (ConfigurationNotInit)
            {
                AppDomain.CurrentDomain.SetData("thrown", true);
            }
        }
    }
}
