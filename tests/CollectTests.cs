/*
 * Exercises the collection path against the live machine. Start prepares the tables the way the
 * service does. InvokeCollect runs the one operation the factory returns and requires that it
 * records no exception. Each test then reads the Process, OSystem or DiskMonCapacity rows back
 * through their DAOs and compares them with values taken from the running system. Busy spins every
 * core between two collections, so the second sample has CPU time to report. Every test calls
 * Start first because the configuration tables are static, which is also why the class joins the
 * "Configuration" collection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Caltetix.HA.MidBase.Core;
using Caltetix.HA.SystemResourceMonitor.CollectDiskFunction;
using Caltetix.HA.SystemResourceMonitor.CommonFunction;
using Caltetix.HA.SystemResourceMonitor.ConfigurationFunction;
using Caltetix.HA.SystemResourceMonitor.OperationFunction;
using Xunit;
using Dao = Caltetix.HA.SystemResourceMonitor.ConfigurationFunction.Dao;
using SysProcess = System.Diagnostics.Process;

namespace Caltetix.Tests
{
    /// <summary>収集 (007 ファクトリ -> プラグインフレーム -> 011 のプロバイダ) を、サービスと同じ順で呼ぶテスト</summary>
    [Collection("Configuration")]
    public class CollectTests
    {
        /// <summary>サービスの開始と同じ: テーブル初期化と、CollectCoreWmiName ごとの WMIErr 行</summary>
        static void Start()
        {
            // Init must come before any DAO is constructed, because a DAO made before Init throws
            // ConfigurationNotInit, as the MidBase tests show.
            Configuration.Init();
            foreach (CollectCoreWmiName name in Enum.GetValues(typeof(CollectCoreWmiName)))
                new Dao.WMIErr().Create(new WMIErr { WmiClassName = name.ToString() });
        }

        static void InvokeCollect()
        {
            ICollect[] ops = SRMOperationFactory.Collect();
            // Invoke runs the operation on the calling thread, and a worker exception is stored in
            // Exception rather than thrown, so the null check below is what fails the test on a
            // collection error.
            Assert.Single(ops);
            ops[0].Invoke();
            Assert.Null(ops[0].Exception);
        }

        static Process Own()
        {
            int pid = SysProcess.GetCurrentProcess().Id;
            // Single fails if the table holds no row for the test's own pid or more than one, so
            // this also checks that collection does not duplicate a process.
            return new Dao.Process().Enumerate().Single(p => p.ProcessId == pid);
        }

        static void Busy()
        {
            // Starts one loop per logical processor, each spinning for 1.5 seconds of wall time,
            // so both the test process's CPU time and the machine's busy time grow between two
            // collections.
            Parallel.For(0, Environment.ProcessorCount, i =>
            {
                DateTime end = DateTime.Now.AddSeconds(1.5);
                while (DateTime.Now < end) { }
            });
        }

        [Fact]
        public void CollectFillsProcessTableWithThisMachinesProcesses()
        {
            Start();
            // 同一プロセス数: 実行ファイルと引数が同じものを数える
            SysProcess a = SysProcess.Start("sleep", "61"), b = SysProcess.Start("sleep", "61"), c = SysProcess.Start("sleep", "62");
            try
            {
                InvokeCollect();
                Process[] rows = new Dao.Process().Enumerate().ToArray();
                Assert.True(rows.Length > 2);
                Process own = Own();
                Assert.True(own.HandleCount > 0 && own.ThreadCount > 0 && own.SameNameProcCount >= 1);
                Assert.Equal(0u, own.CPUUtilization); // 初回は基準値のみ
                foreach (SysProcess s in new[] { a, b })
                    Assert.Equal(2u, rows.Single(p => p.ProcessId == s.Id).SameNameProcCount);
                Assert.Equal(1u, rows.Single(p => p.ProcessId == c.Id).SameNameProcCount);
            }
            finally
            {
                // The children are killed in finally, so a failed assertion does not leave sleep
                // processes running for a minute after the test.
                foreach (SysProcess s in new[] { a, b, c })
                    s.Kill();
            }
        }

        [Fact]
        public void SecondCollectAfterBusyLoopShowsCpuUsage()
        {
            Start();
            // The first collection only sets the baseline, the busy loop adds CPU time, and the
            // second collection turns the difference into a nonzero utilization for the test
            // process.
            InvokeCollect();
            Busy();
            InvokeCollect();
            Assert.True(Own().CPUUtilization > 0);
        }

        [Fact]
        public void CollectFillsOSystemWithCpuMemoryAndSwap()
        {
            // GMT より西 (負のオフセット) のタイムゾーン
            string tz = Environment.GetEnvironmentVariable("TZ");
            // TZ is changed for the whole test process, and ClearCachedData makes
            // TimeZoneInfo.Local read it again; both are undone in finally so later tests see the
            // original zone.
            Environment.SetEnvironmentVariable("TZ", "America/St_Johns");
            TimeZoneInfo.ClearCachedData();
            OSystem os;
            try
            {
                Start();
                InvokeCollect();
                Busy();
                InvokeCollect();
                os = new Dao.OSystem().Enumerate().Single();
                // Both sides are whole minutes of offset from UTC, so a zone with a half-hour
                // offset checks that the sign and the minutes survive collection.
                Assert.Equal((int)TimeZoneInfo.Local.GetUtcOffset(DateTime.Now).TotalMinutes, (int)os.CurrentTimeZone);
            }
            finally
            {
                Environment.SetEnvironmentVariable("TZ", tz);
                TimeZoneInfo.ClearCachedData();
            }
            // These checks run after TZ is restored, since they depend only on the row already
            // read.
            Assert.Equal(Environment.ProcessorCount, (int)os.CPUCount);
            // The row comes from the second collection after the busy loop, so utilization must be
            // at least 1 percent and at most 100.
            Assert.InRange(os.CPUUtilization, 1u, 100u);
            Assert.True(os.TotalVisibleMemorySize > os.FreePhysicalMemory);
            // Used memory is derived as total minus free; for example, total 8000000 and free
            // 3000000 give 5000000.
            Assert.Equal(os.TotalVisibleMemorySize - os.FreePhysicalMemory, os.MemoryCurrentSize);
            Assert.Equal(os.SizeStoredInPagingFiles - os.FreeSpaceInPagingFiles, os.SwapCurrentSize);
            Assert.True(os.ThreadCurrentCount > 0 && os.FileCurrentCount > 0);
        }

        [Fact]
        public void CollectDiskCapacityFillsRootDrive()
        {
            Start();
            // Disk capacity has its own factory method and operation, separate from the
            // one-element Collect array.
            IDiskCollect[] ops = SRMOperationFactory.CollectDiskCapacity();
            Assert.Single(ops);
            ops[0].Invoke();
            Assert.Null(ops[0].Exception);
            // The root filesystem is stored with "/" in the DriveLetter column, and Single fails
            // if it is missing or duplicated.
            DiskMonCapacity root = new Dao.DiskMonCapacity().Enumerate().Single(d => d.DriveLetter == "/");
            DriveInfo drive = new DriveInfo("/");
            Assert.True(root.Status);
            Assert.Equal(drive.DriveFormat, root.DriveFormat);
            Assert.Equal((ulong)drive.TotalSize, root.TotalSize);
            // The stored values keep the same order as DriveInfo, where total free space is never
            // below the space available to the user.
            Assert.True(root.AvailableFreeSpace > 0 && root.TotalFreeSpace >= root.AvailableFreeSpace);
        }

        /// <summary>012 のライブラリ呼び出し: WMI (Win32_Volume) からローカルディスクを返す。デフラグ分析未対応 (2) は DefragStatus true</summary>
        [Fact]
        public void GetDiskInfoAnswersRootVolumeWithTypeAndCapacity()
        {
            List<Dictionary<string, string>> disks = CollectDisk.GetDiskInfo();
            Assert.NotNull(disks);
            Dictionary<string, string> root = disks.Single(d => d["Name"] == "/");
            Assert.Equal("3", root["DriveType"]);
            Assert.Equal(new DriveInfo("/").TotalSize.ToString(), root["Capacity"]);
            Assert.Equal("true", root["DefragStatus"]);
        }

        /// <summary>監視が 1 つでもフォアグラウンドなら rdcomu_trans に CPU と空き/全メモリを宣言順で渡す</summary>
        [Fact]
        public void ForegroundCollectPassesFreeThenTotalMemoryToRdcomu()
        {
            // The rdcomu log sits in a log folder beside the folder that holds the test assembly.
            string log = Path.Combine(Path.GetDirectoryName(Path.GetDirectoryName(typeof(CollectTests).Assembly.Location)), "log", "rdcomu.log");
            Start();
            // With the only monitor marked as background, a collection must add no line to the
            // rdcomu log.
            Common.AddBackGround("collecttest", "collecttest");
            Func<int> lines = () => File.Exists(log) ? File.ReadAllLines(log).Length : 0;
            int before = lines();
            InvokeCollect();
            Assert.Equal(before, lines()); // すべてバックグラウンド: 通知しない
            // Switching the monitor to foreground makes the next collection notify, and the
            // finally block switches it back so later tests start all-background.
            Common.BackGroundOff("collecttest");
            try
            {
                InvokeCollect();
            }
            finally
            {
                Common.BackGroundOn("collecttest");
            }
            OSystem os = new Dao.OSystem().Enumerate().Single();
            // Only the last line is checked, and it must end with the free memory and then the
            // total memory of the row that the collection just wrote.
            Assert.EndsWith(" mem_free=" + os.FreePhysicalMemory + " mem_total=" + os.TotalVisibleMemorySize, File.ReadAllLines(log).Last());
        }
    }
}
