// サービスコントロールマネージャー (System.ServiceProcess の ServiceController) のスタンドイン。
// サービスは env SCM_DIR (既定 /tmp/scm) のフォルダに置く: <name>.service (DisplayName=, PathName= の行),
// <name>.state (状態の語)。Start は `mono <PathName>` を切り離して起動し、Stop は StopPending を書いて
// サービス側の ServiceBase.Run に止めさせる。呼ばれるメンバーのみ。
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace System.ServiceProcess
{
    /// <summary>サービスの状態 (値は Windows の SERVICE_* と同じ)。</summary>
    public enum ServiceControllerStatus
    {
        Stopped = 1,
        StartPending = 2,
        StopPending = 3,
        Running = 4,
        ContinuePending = 5,
        PausePending = 6,
        Paused = 7,
    }

    /// <summary>WaitForStatus が時間内に状態に達しなかったときの例外。</summary>
    public class TimeoutException : SystemException
    {
        public TimeoutException(string message) : base(message) { }
    }

    public class ServiceController
    {
        private readonly string serviceName;

        public ServiceController(string name) : this(name, ".") { }

        public ServiceController(string name, string machineName)
        {
            // machineName is ignored and the local SCM folder is always used, whereas the
            // library's ServiceController addresses the named computer.
            serviceName = name;
        }

        public string DisplayName
        {
            get { return Read("DisplayName="); }
        }

        public ServiceControllerStatus Status
        {
            get
            {
                // The state file is read on every access, whereas the library caches Status until
                // Refresh is called; the DisplayName read only makes a missing service throw
                // InvalidOperationException first.
                Read("DisplayName=");
                return ReadState(serviceName);
            }
        }

        public void Start()
        {
            string path = Read("PathName=");
            if (Status != ServiceControllerStatus.Stopped)
            {
                throw new InvalidOperationException("Cannot start service " + serviceName + ": it is not stopped.");
            }
            WriteState(serviceName, ServiceControllerStatus.StartPending);
            // sh が背景に回して即座に終わるので、サービスは呼び出し側より長く生きる (setsid で端末からも離す)
            string log = Path.Combine(Dir, serviceName + ".out");
            ProcessStartInfo psi = new ProcessStartInfo("/bin/sh",
                "-c 'setsid mono \"$0\" </dev/null >>\"$1\" 2>&1 &' \"" + path + "\" \"" + log + "\"");
            psi.UseShellExecute = false;
            using (Process p = Process.Start(psi))
            {
                p.WaitForExit();
            }
        }

        public void Stop()
        {
            if (Status == ServiceControllerStatus.Stopped)
            {
                throw new InvalidOperationException("Cannot stop service " + serviceName + ": it is not started.");
            }
            WriteState(serviceName, ServiceControllerStatus.StopPending);
        }

        public void WaitForStatus(ServiceControllerStatus desiredStatus)
        {
            WaitForStatus(desiredStatus, TimeSpan.MaxValue);
        }

        public void WaitForStatus(ServiceControllerStatus desiredStatus, TimeSpan timeout)
        {
            DateTime start = DateTime.UtcNow;
            while (Status != desiredStatus)
            {
                if (timeout != TimeSpan.MaxValue && DateTime.UtcNow - start > timeout)
                {
                    throw new TimeoutException("Time out has expired and the operation has not been completed.");
                }
                Thread.Sleep(250);
            }
        }

        // ---- SCM フォルダ ----

        internal static string Dir
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("SCM_DIR");
                return String.IsNullOrEmpty(dir) ? "/tmp/scm" : dir;
            }
        }

        private string Read(string key)
        {
            string file = Path.Combine(Dir, serviceName + ".service");
            if (!File.Exists(file))
            {
                throw new InvalidOperationException("Service " + serviceName + " was not found on computer '.'.");
            }
            foreach (string line in File.ReadAllLines(file))
            {
                if (line.StartsWith(key))
                {
                    return line.Substring(key.Length);
                }
            }
            return "";
        }

        internal static ServiceControllerStatus ReadState(string name)
        {
            string file = Path.Combine(Dir, name + ".state");
            return File.Exists(file)
                ? (ServiceControllerStatus)Enum.Parse(typeof(ServiceControllerStatus), File.ReadAllText(file).Trim())
                : ServiceControllerStatus.Stopped;
        }

        internal static void WriteState(string name, ServiceControllerStatus status)
        {
            // 一時ファイルから置き換えて、読み手が書きかけを見ないようにする
            Directory.CreateDirectory(Dir);
            string file = Path.Combine(Dir, name + ".state");
            string tmp = file + "." + Process.GetCurrentProcess().Id;
            File.WriteAllText(tmp, status.ToString());
            if (File.Exists(file))
            {
                File.Replace(tmp, file, null);
            }
            else
            {
                File.Move(tmp, file);
            }
        }
    }
}
