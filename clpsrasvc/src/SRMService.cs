using System.ServiceProcess;

namespace Caltetix.HA.SystemResourceMonitor.MonitorFunction
{
    /// <summary>
    /// システム資源監視サービス(clpsra)です。
    /// </summary>
    public class SRMService : ServiceBase
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public SRMService()
        {
            this.ServiceName = "clpsra";
        }

        /// <summary>
        /// サービス開始時に監視を開始します。
        /// </summary>
        /// <param name="args">開始パラメータ</param>
        protected override void OnStart(string[] args)
        {
            SRMMonitor.Start();
        }

        /// <summary>
        /// サービス停止時に監視を停止します。
        /// </summary>
        protected override void OnStop()
        {
            SRMMonitor.Stop();
        }

        /// <summary>
        /// メイン処理
        /// </summary>
        static void Main()
        {
            ServiceBase.Run(new SRMService());
        }
    }
}
