// サービスコントロールマネージャー (System.ServiceProcess の ServiceBase) のスタンドイン。
// Run は SCM フォルダ (env SCM_DIR, 既定 /tmp/scm) の <ServiceName>.state に StartPending, Running を書き、
// その状態ファイルを見張って StopPending になったら OnStop を呼び Stopped を書いて戻る。呼ばれるメンバーのみ。
using System;
using System.Threading;

namespace System.ServiceProcess
{
    public class ServiceBase
    {
        public string ServiceName { get; set; }

        protected virtual void OnStart(string[] args) { }

        protected virtual void OnStop() { }

        public static void Run(ServiceBase service)
        {
            string name = service.ServiceName;
            ServiceController.WriteState(name, ServiceControllerStatus.StartPending);
            try
            {
                service.OnStart(new string[0]);
                ServiceController.WriteState(name, ServiceControllerStatus.Running);
                while (ServiceController.ReadState(name) != ServiceControllerStatus.StopPending)
                {
                    Thread.Sleep(250);
                }
                service.OnStop();
            }
            finally
            {
                ServiceController.WriteState(name, ServiceControllerStatus.Stopped);
            }
        }
    }
}
