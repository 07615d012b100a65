// WMI (System.Management) のスタンドイン: クラスごとの値を問い合わせのたびにこのマシンから作る。
// /proc (プロセス, CPU 時間, メモリ), /etc/os-release, ホスト名, DriveInfo (ボリューム),
// SCM スタンドインのフォルダ (env SCM_DIR, 既定 /tmp/scm) を読み、WMI のプロパティ名と単位で返す
// (OS のメモリとページングは KB, VirtualSize はバイト, 生の性能時間と Timestamp_Sys100NS は 100ns,
// CreationDate などは CIM 日時文字列)。
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace System.Management
{
    internal static class WmiProvider
    {
        [DllImport("libc", SetLastError = true)]
        private static extern int readlink(string path, byte[] buf, int bufsiz);

        [DllImport("libc")]
        private static extern long sysconf(int name);

        private const int SC_CLK_TCK = 2;
        private const uint DEFRAG_FILESYSTEM_NOT_SUPPORTED = 2;

        /// <summary>jiffy あたりの 100ns 数</summary>
        private static readonly ulong TicksPerJiffy = 10000000UL / (ulong)sysconf(SC_CLK_TCK);

        internal static List<ManagementObject> Instances(string className)
        {
            List<PropertyDataCollection> rows;
            switch (className.ToLowerInvariant())
            {
                case "win32_operatingsystem": rows = OperatingSystem(); break;
                case "win32_process": rows = Process(); break;
                case "win32_perfrawdata_perfproc_process": rows = PerfProcProcess(); break;
                case "win32_perfrawdata_perfos_processor": rows = Processor(false); break;
                case "win32_perfrawdata_counters_processorinformation": rows = Processor(true); break;
                case "win32_perfrawdata_perfos_system": rows = PerfOSSystem(); break;
                case "win32_volume": rows = Volume(); break;
                case "win32_service": rows = Service(); break;
                default:
                    throw new ManagementException(ManagementStatus.NotFound, "Not found: " + className);
            }
            List<ManagementObject> list = new List<ManagementObject>();
            foreach (PropertyDataCollection row in rows)
            {
                list.Add(new ManagementObject(className, row));
            }
            return list;
        }

        /// <summary>Win32_Volume.DefragAnalysis のみ。ここにデフラグ分析は無いので 2 (未対応のファイルシステム)。</summary>
        internal static object Invoke(ManagementObject obj, string methodName, object[] args)
        {
            if (String.Equals(obj.ClassName, "Win32_Volume", StringComparison.OrdinalIgnoreCase)
                && String.Equals(methodName, "DefragAnalysis", StringComparison.OrdinalIgnoreCase))
            {
                // The args array is left as the caller passed it, so its DefragRecommended and
                // DefragAnalysis slots get nothing, whereas WMI's InvokeMethod(string, object[])
                // writes the method's out parameters back into that array.
                return DEFRAG_FILESYSTEM_NOT_SUPPORTED;
            }
            throw new ManagementException(ManagementStatus.InvalidMethod, "Invalid method: " + methodName);
        }

        // ---- 共通 ----

        private static string Read(string path)
        {
            try
            {
                return File.ReadAllText(path);
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static string ReadLink(string path)
        {
            byte[] buf = new byte[4096];
            int n = readlink(path, buf, buf.Length);
            return n <= 0 ? null : Encoding.UTF8.GetString(buf, 0, n);
        }

        /// <summary>CIM 日時文字列 yyyyMMddHHmmss.ffffff+zzz (zzz は UTC からの分)</summary>
        private static string CimDate(DateTime utc)
        {
            DateTime local = utc.ToLocalTime();
            int offset = (int)TimeZoneInfo.Local.GetUtcOffset(local).TotalMinutes;
            return local.ToString("yyyyMMddHHmmss.ffffff") + (offset < 0 ? "-" : "+") + Math.Abs(offset).ToString("000");
        }

        /// <summary>/proc/meminfo の値 (KB)</summary>
        private static Dictionary<string, ulong> MemInfo()
        {
            Dictionary<string, ulong> mem = new Dictionary<string, ulong>();
            foreach (string line in File.ReadAllLines("/proc/meminfo"))
            {
                string[] f = line.Split(new char[] { ':', ' ' }, StringSplitOptions.RemoveEmptyEntries);
                mem[f[0]] = UInt64.Parse(f[1]);
            }
            return mem;
        }

        /// <summary>/proc/stat の行 (名前 -> 値)</summary>
        private static List<string[]> ProcStat()
        {
            List<string[]> lines = new List<string[]>();
            foreach (string line in File.ReadAllLines("/proc/stat"))
            {
                lines.Add(line.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
            }
            return lines;
        }

        private static string[] StatLine(List<string[]> stat, string name)
        {
            return stat.Find(delegate(string[] f) { return f[0] == name; });
        }

        private static DateTime BootTimeUtc(List<string[]> stat)
        {
            return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(Double.Parse(StatLine(stat, "btime")[1]));
        }

        /// <summary>生の性能クラスに共通の時刻と周波数</summary>
        private static void AddPerfStamps(PropertyDataCollection p, long now, ulong sys100ns)
        {
            p.Add("Frequency_Object", 10000000UL);
            p.Add("Frequency_PerfTime", (ulong)Stopwatch.Frequency);
            p.Add("Frequency_Sys100NS", 10000000UL);
            p.Add("Timestamp_Object", (ulong)now);
            p.Add("Timestamp_PerfTime", (ulong)Stopwatch.GetTimestamp());
            p.Add("Timestamp_Sys100NS", sys100ns);
        }

        // ---- プロセス (/proc/<pid>) ----

        private class Proc
        {
            public uint Pid, ParentPid, ThreadCount, HandleCount;
            public string Name, CommandLine, ExecutablePath;
            public ulong UserTime, KernelTime, VirtualSize, WorkingSet, PageFaults;
            public DateTime StartUtc;
        }

        private static List<Proc> Procs(List<string[]> stat)
        {
            DateTime boot = BootTimeUtc(stat);
            List<Proc> procs = new List<Proc>();
            foreach (string dir in Directory.GetDirectories("/proc"))
            {
                uint pid;
                if (!UInt32.TryParse(Path.GetFileName(dir), out pid))
                {
                    continue;
                }
                string s = Read(dir + "/stat");
                if (s == null)
                {
                    continue; // 読む間に終了した
                }
                // pid (comm) state ppid ... : comm は空白や括弧を含みうるので最後の ')' で切る
                int close = s.LastIndexOf(')');
                string comm = s.Substring(s.IndexOf('(') + 1, close - s.IndexOf('(') - 1);
                string[] f = s.Substring(close + 2).Split(' ');
                Proc p = new Proc();
                p.Pid = pid;
                p.ParentPid = UInt32.Parse(f[1]);
                p.PageFaults = UInt64.Parse(f[7]) + UInt64.Parse(f[9]);
                p.UserTime = UInt64.Parse(f[11]) * TicksPerJiffy;
                p.KernelTime = UInt64.Parse(f[12]) * TicksPerJiffy;
                p.ThreadCount = UInt32.Parse(f[17]);
                p.StartUtc = boot.AddTicks((long)(UInt64.Parse(f[19]) * TicksPerJiffy));
                p.VirtualSize = UInt64.Parse(f[20]);
                p.WorkingSet = UInt64.Parse(f[21]) * (ulong)Environment.SystemPageSize;
                string[] fds = null;
                try
                {
                    fds = Directory.GetFileSystemEntries(dir + "/fd");
                }
                catch (Exception)
                {
                }
                p.HandleCount = fds == null ? 0 : (uint)fds.Length;

                string[] args = (Read(dir + "/cmdline") ?? "").Split(new char[] { '\0' }, StringSplitOptions.RemoveEmptyEntries);
                StringBuilder cmd = new StringBuilder();
                foreach (string a in args)
                {
                    cmd.Append(cmd.Length == 0 ? "" : " ").Append(a.IndexOf(' ') >= 0 ? "\"" + a + "\"" : a);
                }
                p.CommandLine = cmd.Length == 0 ? null : cmd.ToString();
                p.ExecutablePath = ReadLink(dir + "/exe");
                p.Name = p.ExecutablePath != null ? Path.GetFileName(p.ExecutablePath) : comm;
                // mono で動く .exe は、Windows と同じくその .exe をプロセスの実行ファイルとして見せる
                if (p.Name.StartsWith("mono"))
                {
                    string exe = Array.Find(args, delegate(string a) { return a.EndsWith(".exe", StringComparison.OrdinalIgnoreCase); });
                    if (exe != null)
                    {
                        p.ExecutablePath = Path.Combine(ReadLink(dir + "/cwd") ?? "/", exe);
                        p.Name = Path.GetFileName(exe);
                    }
                }
                procs.Add(p);
            }
            return procs;
        }

        private static List<PropertyDataCollection> Process()
        {
            List<PropertyDataCollection> rows = new List<PropertyDataCollection>();
            string host = Environment.MachineName;
            foreach (Proc pr in Procs(ProcStat()))
            {
                PropertyDataCollection p = new PropertyDataCollection();
                p.Add("Caption", pr.Name);
                p.Add("CommandLine", pr.CommandLine);
                p.Add("CreationClassName", "Win32_Process");
                p.Add("CreationDate", CimDate(pr.StartUtc));
                p.Add("CSName", host);
                p.Add("Description", pr.Name);
                p.Add("ExecutablePath", pr.ExecutablePath);
                p.Add("Handle", pr.Pid.ToString());
                p.Add("HandleCount", pr.HandleCount);
                p.Add("KernelModeTime", pr.KernelTime);
                p.Add("Name", pr.Name);
                p.Add("PageFaults", (uint)pr.PageFaults);
                p.Add("ParentProcessId", pr.ParentPid);
                p.Add("ProcessId", pr.Pid);
                p.Add("ThreadCount", pr.ThreadCount);
                p.Add("UserModeTime", pr.UserTime);
                p.Add("VirtualSize", pr.VirtualSize);
                p.Add("WorkingSetSize", pr.WorkingSet);
                rows.Add(p);
            }
            return rows;
        }

        private static List<PropertyDataCollection> PerfProcProcess()
        {
            List<PropertyDataCollection> rows = new List<PropertyDataCollection>();
            long now = DateTime.UtcNow.ToFileTimeUtc();
            Dictionary<string, int> seen = new Dictionary<string, int>();
            // Rows come only from the numbered /proc directories, so there is no _Total or Idle
            // instance, although the Windows Process counter class lists both.
            foreach (Proc pr in Procs(ProcStat()))
            {
                // 同名のインスタンスは WMI と同じく name#1, name#2 ...
                string name = Path.GetFileNameWithoutExtension(pr.Name);
                int n;
                seen[name] = seen.TryGetValue(name, out n) ? n + 1 : 0;
                PropertyDataCollection p = new PropertyDataCollection();
                p.Add("CreatingProcessID", pr.ParentPid);
                p.Add("ElapsedTime", (ulong)pr.StartUtc.ToFileTimeUtc());
                AddPerfStamps(p, now, (ulong)now);
                p.Add("HandleCount", pr.HandleCount);
                p.Add("IDProcess", pr.Pid);
                p.Add("Name", seen[name] == 0 ? name : name + "#" + seen[name]);
                p.Add("PageFaultsPersec", (uint)pr.PageFaults);
                p.Add("PercentPrivilegedTime", pr.KernelTime);
                p.Add("PercentProcessorTime", pr.KernelTime + pr.UserTime);
                p.Add("PercentUserTime", pr.UserTime);
                p.Add("ThreadCount", pr.ThreadCount);
                p.Add("VirtualBytes", pr.VirtualSize);
                p.Add("WorkingSet", pr.WorkingSet);
                rows.Add(p);
            }
            return rows;
        }

        // ---- CPU (/proc/stat) ----

        /// <summary>
        /// CPU ごとと _Total。時間は jiffy を 100ns にしたもの。Timestamp_Sys100NS はその行の全時間の和
        /// (1 CPU では経過時間、_Total では CPU 数倍) なので、差分の比がそのまま使用率になる。
        /// PercentProcessorTime は WMI の生値どおり逆カウンタ (アイドル時間)。
        /// </summary>
        private static List<PropertyDataCollection> Processor(bool information)
        {
            List<PropertyDataCollection> rows = new List<PropertyDataCollection>();
            long now = DateTime.UtcNow.ToFileTimeUtc();
            List<string[]> stat = ProcStat();
            List<string[]> cpus = stat.FindAll(delegate(string[] f) { return f[0].StartsWith("cpu"); });
            // /proc/stat は合計行 "cpu" が先頭。WMI と同じく CPU ごとの後に _Total を置く
            cpus.Add(cpus[0]);
            cpus.RemoveAt(0);
            foreach (string[] f in cpus)
            {
                string cpu = f[0] == "cpu" ? "_Total" : f[0].Substring(3);
                ulong[] v = new ulong[8];
                for (int i = 0; i < 8 && i + 1 < f.Length; i++)
                {
                    v[i] = UInt64.Parse(f[i + 1]) * TicksPerJiffy;
                }
                // user nice system idle iowait irq softirq steal
                PropertyDataCollection p = new PropertyDataCollection();
                AddPerfStamps(p, now, v[0] + v[1] + v[2] + v[3] + v[4] + v[5] + v[6] + v[7]);
                // ProcessorInformation の名前は WMI と同じく "ノード,CPU" (ノードは 0 のみ)
                p.Add("Name", information && cpu != "_Total" ? "0," + cpu : cpu);
                p.Add("PercentDPCTime", v[6]);
                p.Add("PercentIdleTime", v[3] + v[4]);
                p.Add("PercentInterruptTime", v[5]);
                p.Add("PercentPrivilegedTime", v[2] + v[5] + v[6]);
                p.Add("PercentProcessorTime", v[3] + v[4]);
                p.Add("PercentUserTime", v[0] + v[1]);
                rows.Add(p);
            }
            return rows;
        }

        private static List<PropertyDataCollection> PerfOSSystem()
        {
            long now = DateTime.UtcNow.ToFileTimeUtc();
            List<string[]> stat = ProcStat();
            // /proc/loadavg の 4 項目目 "実行中/総数" の総数がシステムのスレッド数
            string[] load = File.ReadAllText("/proc/loadavg").Split(' ');
            PropertyDataCollection p = new PropertyDataCollection();
            p.Add("ContextSwitchesPersec", (uint)UInt64.Parse(StatLine(stat, "ctxt")[1]));
            AddPerfStamps(p, now, (ulong)now);
            p.Add("Processes", (uint)CountProcesses());
            p.Add("ProcessorQueueLength", UInt32.Parse(StatLine(stat, "procs_running")[1]));
            p.Add("SystemUpTime", (ulong)BootTimeUtc(stat).ToFileTimeUtc());
            p.Add("Threads", UInt32.Parse(load[3].Split('/')[1]));
            return new List<PropertyDataCollection> { p };
        }

        private static int CountProcesses()
        {
            uint pid;
            return Array.FindAll(Directory.GetDirectories("/proc"), delegate(string d) { return UInt32.TryParse(Path.GetFileName(d), out pid); }).Length;
        }

        // ---- OS ----

        private static List<PropertyDataCollection> OperatingSystem()
        {
            Dictionary<string, ulong> mem = MemInfo();
            ulong total = mem["MemTotal"];
            // Windows の空き物理メモリは再利用できる分も含むので MemAvailable (無い古いカーネルでは MemFree)
            ulong free = mem.ContainsKey("MemAvailable") ? mem["MemAvailable"] : mem["MemFree"];
            string caption = null;
            foreach (string line in File.ReadAllLines("/etc/os-release"))
            {
                if (line.StartsWith("PRETTY_NAME="))
                {
                    caption = line.Substring(12).Trim('"');
                }
            }
            DateTime now = DateTime.UtcNow;
            PropertyDataCollection p = new PropertyDataCollection();
            p.Add("Caption", caption);
            p.Add("CreationClassName", "Win32_OperatingSystem");
            p.Add("CSCreationClassName", "Win32_ComputerSystem");
            p.Add("CSDVersion", null);
            p.Add("CSName", Environment.MachineName);
            p.Add("CurrentTimeZone", (short)TimeZoneInfo.Local.GetUtcOffset(now.ToLocalTime()).TotalMinutes);
            p.Add("FreePhysicalMemory", free);
            p.Add("FreeSpaceInPagingFiles", mem["SwapFree"]);
            p.Add("FreeVirtualMemory", free + mem["SwapFree"]);
            p.Add("LastBootUpTime", CimDate(BootTimeUtc(ProcStat())));
            p.Add("LocalDateTime", CimDate(now));
            p.Add("Name", caption);
            p.Add("NumberOfProcesses", (uint)CountProcesses());
            p.Add("OSType", (ushort)36); // CIM の OSType 36 = LINUX
            p.Add("Primary", true);
            p.Add("SizeStoredInPagingFiles", mem["SwapTotal"]);
            p.Add("Status", "OK");
            p.Add("TotalSwapSpaceSize", null);
            p.Add("TotalVirtualMemorySize", total + mem["SwapTotal"]);
            p.Add("TotalVisibleMemorySize", total);
            // Version is the kernel release string read from /proc, not a Windows build number in
            // the form WMI gives, such as 10.0 followed by a build.
            p.Add("Version", (Read("/proc/sys/kernel/osrelease") ?? "").Trim());
            return new List<PropertyDataCollection> { p };
        }

        // ---- ボリューム (DriveInfo) ----

        private static List<PropertyDataCollection> Volume()
        {
            List<PropertyDataCollection> rows = new List<PropertyDataCollection>();
            foreach (DriveInfo d in DriveInfo.GetDrives())
            {
                PropertyDataCollection p = new PropertyDataCollection();
                bool ready = d.IsReady;
                // Win32_Volume の DriveType: 0 不明, 1 ルート無し, 2 リムーバブル, 3 ローカル, 4 ネットワーク, 5 CD, 6 RAM
                uint type = d.DriveType == DriveType.Removable ? 2u : d.DriveType == DriveType.Fixed ? 3u
                    : d.DriveType == DriveType.Network ? 4u : d.DriveType == DriveType.CDRom ? 5u
                    : d.DriveType == DriveType.Ram ? 6u : d.DriveType == DriveType.NoRootDirectory ? 1u : 0u;
                p.Add("Capacity", ready ? (object)(ulong)d.TotalSize : null);
                p.Add("Caption", d.Name);
                // DriveLetter holds the mount path from DriveInfo, such as "/", whereas
                // Win32_Volume gives a letter like "C:", or null for a volume that has none.
                p.Add("DriveLetter", d.Name);
                p.Add("DriveType", type);
                p.Add("FileSystem", ready ? d.DriveFormat : null);
                p.Add("FreeSpace", ready ? (object)(ulong)d.TotalFreeSpace : null);
                p.Add("Name", d.Name);
                rows.Add(p);
            }
            return rows;
        }

        // ---- サービス (SCM スタンドインのフォルダ) ----

        private static List<PropertyDataCollection> Service()
        {
            List<PropertyDataCollection> rows = new List<PropertyDataCollection>();
            string dir = Environment.GetEnvironmentVariable("SCM_DIR");
            if (String.IsNullOrEmpty(dir))
            {
                dir = "/tmp/scm";
            }
            if (!Directory.Exists(dir))
            {
                return rows;
            }
            foreach (string file in Directory.GetFiles(dir, "*.service"))
            {
                string name = Path.GetFileNameWithoutExtension(file);
                string display = null, pathName = null;
                foreach (string line in File.ReadAllLines(file))
                {
                    if (line.StartsWith("DisplayName="))
                    {
                        display = line.Substring(12);
                    }
                    else if (line.StartsWith("PathName="))
                    {
                        pathName = line.Substring(9);
                    }
                }
                string state = (Read(Path.Combine(dir, name + ".state")) ?? "Stopped").Trim();
                PropertyDataCollection p = new PropertyDataCollection();
                p.Add("Caption", display);
                p.Add("DisplayName", display);
                p.Add("Name", name);
                p.Add("PathName", pathName);
                p.Add("Started", state == "Running");
                p.Add("State", state);
                rows.Add(p);
            }
            return rows;
        }
    }
}
