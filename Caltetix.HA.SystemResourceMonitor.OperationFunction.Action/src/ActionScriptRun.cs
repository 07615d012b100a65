using System;
using System.Threading;
using Caltetix.HA.MidBase.Util;
using Caltetix.HA.SystemResourceMonitor.CommonFunction;
using Caltetix.HA.SystemResourceMonitor.ConfigurationFileFunction;
using System.ComponentModel;
using System.Diagnostics;
namespace Caltetix.HA.SystemResourceMonitor.OperationFunction
{
    /// <summary>
    /// A class to execute the script.
    /// </summary>
    public class ActionScriptRun
    {
        /// <summary>
        /// Script information
        /// </summary>
        private string scriptName;
        /// <summary>
        /// Argument of script
        /// </summary>
        private string arguments;
        /// <summary>
        /// ActionScript constructor
        /// </summary>
        /// <param name="name">Script information</param>
        /// <param name="arg">Argument of the script</param>
        public ActionScriptRun(string name, string arg)
        {
            // The name and arguments come from ActionScript after parsing; here they are only
            // stored for the thread.
            this.scriptName = name;
            this.arguments = arg;
        }
        /// <summary>
        /// Thread run
        /// </summary>
        public void ScriptRun()
        {
            LogUtilCLP.Trace(String.Format(Resource.MethodStart, CommonConstant.className_ActionScriptRun,
                CommonConstant.methodName_ScriptRun));
            using (Process p = new Process())
            {
                // Set the script path and argument
                p.StartInfo.FileName = scriptName;
                p.StartInfo.Arguments = arguments;
                p.StartInfo.CreateNoWindow = true;
                p.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;

                // Acquire to ActionScriptTimeOut value
                int timeout;
                try
                {
                    // ActionScriptTimeOut is in seconds; for example, 300 becomes 300000 ms. If
                    // the setting cannot be read, the code falls back to 300000 ms, which is five
                    // minutes.
                    timeout = OperationFunction.Properties.Settings.Default.ActionScriptTimeOut * 1000;
                }
                catch (Exception)
                {
                    // Default value;
                    timeout = 300000;
                }

                // Start the script
                try
                {
                    LogUtilCLP.Trace(String.Format(Resource.ActionScriptTimeOutInfo, timeout));
                    p.Start();
                    // On timeout, only the started process is killed; any child processes it
                    // started are left running.
                    if (!p.WaitForExit(timeout))
                    {
                        p.Kill();

                        LogUtilCLP.Warn(String.Format(Resource.ScriptTimeOut, scriptName, arguments));
                        // Service group script is time out. Script name : {0} Argument : {1}
                        LogUtilCLP.EventLog(2147503984u, true, scriptName, arguments);
                    }
                    else
                    {
                        LogUtilCLP.Info(String.Format(Resource.ScriptComplete, scriptName, arguments));
                        // Completion of script {0} {1}
                        LogUtilCLP.EventLog(1073762169u, true, scriptName, arguments);
                    }

                }
                catch (Win32Exception)
                {
                    // Win32Exception is caught first, because it covers a start failure such as a
                    // file that cannot be run; all other errors fall to the general handler.
                    LogUtilCLP.Error(String.Format(Resource.ScriptStartWin32Exception, scriptName, arguments));
                    // Failed in activation of the service group script {0} {1}.
                    LogUtilCLP.EventLog(3221245783u, true, scriptName, arguments);
                }
                catch (Exception e)
                {
                    LogUtilCLP.Error(String.Format(Resource.ScriptStartException, scriptName, arguments));
                    // Failed in activation of the service group script {0} {1}
                    LogUtilCLP.EventLog(3221245782u, true, scriptName, arguments);
                    LogUtilCLP.Trace(e.ToString());
                }
                finally
                {
                    LogUtilCLP.Trace(String.Format(Resource.MethodEnd, CommonConstant.className_ActionScriptRun,
                CommonConstant.methodName_ScriptRun));
                }
            }
        }
    }
}
