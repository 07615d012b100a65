/*
 * Takes the script command line held in ActionInfo.SgParameter, splits it into a script path and
 * an argument string, and starts it on a background thread through ActionScriptRun. Execute
 * returns as soon as the thread starts, so waiting, timeout and completion reporting happen in
 * ScriptRun instead. A command line over 1024 bytes, an empty script name, or a path for which
 * File.Exists is false ends the call with log entries instead.
 */
using System;
using System.Threading;
using System.Text;
using System.IO;
using System.Text.RegularExpressions;
using Caltetix.HA.MidBase.Util;
using Caltetix.HA.SystemResourceMonitor.ConfigurationFileFunction;
using Caltetix.HA.SystemResourceMonitor.CommonFunction;

namespace Caltetix.HA.SystemResourceMonitor.OperationFunction
{
    /// <summary>
    /// A class to execute the script.
    /// </summary>
    public class ActionScript
    {
        /// <summary>
        /// Information of action
        /// </summary>
        public ActionInfo actionInfo;
        /// <summary>
        /// Max length of the script
        /// </summary>
        private const int maxScriptLength = 1024;   

        /// <summary>
        /// ActionScript Constructor
        /// </summary>
        /// <param name="actionInfo">Information of action</param>
        public ActionScript(ActionInfo actionInfo)
        {
            this.actionInfo = actionInfo;
        }

        /// <summary>
        /// Script execution
        /// </summary>
        public void Execute()
        {
            LogUtilCLP.Trace(String.Format(Resource.MethodStart, CommonConstant.className_ActionScript,
                CommonConstant.methodName_Execute));
            // Services group name
            string sgparameter = actionInfo.SgParameter;
            // The length is measured in bytes of Encoding.Default rather than in characters, so
            // text with multi-byte characters reaches the limit with fewer than 1024 characters.
            if (System.Text.Encoding.Default.GetByteCount(sgparameter) > maxScriptLength)
            {
                LogUtilCLP.Warn(String.Format(Resource.ScriptFileTooLong, sgparameter));
                // The value was not able to analyze
                LogUtilCLP.EventLog(2147503983u, true, sgparameter);
                LogUtilCLP.Trace(String.Format(Resource.MethodEnd, CommonConstant.className_ActionScript,
                CommonConstant.methodName_Execute));
                return;
            }
            // Script information
            string scriptName;
            string argument;
            // Both out values are always assigned, because SeparateScript returns a two-element
            // array filled in either branch.
            AnalyzeCommandLine(sgparameter, out scriptName, out argument);
            // Empty or all-space input gives an empty script name and ends the call here with a
            // trace only, with no warning or event.
            if (scriptName.Equals(""))
            {
                LogUtilCLP.Trace(Resource.ScriptNameEmpty);
                LogUtilCLP.Trace(String.Format(Resource.MethodEnd, CommonConstant.className_ActionScript,
            CommonConstant.methodName_Execute));
                return;
            }
            
            // Confirmation of the existence of a script
            if (!File.Exists(scriptName))
            {
                LogUtilCLP.Warn(String.Format(Resource.ScriptNotFound, scriptName));
                // Service group script is not found
                LogUtilCLP.EventLog(2147503974u, true, scriptName);
                LogUtilCLP.Trace(String.Format(Resource.MethodEnd, CommonConstant.className_ActionScript,
            CommonConstant.methodName_Execute));
                return;
            }

            LogUtilCLP.Info(String.Format(Resource.ScriptExecute, scriptName, argument));
            // Start activation of the script {0} {1}
            LogUtilCLP.EventLog(1073762168u, true, scriptName, argument);

            // Script is executed in the thread
            ActionScriptRun actRun = new ActionScriptRun(scriptName, argument);
            Thread thr = new Thread(new ThreadStart(actRun.ScriptRun));
            // As a background thread it does not keep the monitor process running when that
            // process shuts down, so the wait on the script may end early at shutdown.
            thr.IsBackground = true;
            try
            {
                // A failure to start the thread is only traced. Execute still logs its end and
                // returns normally, and the start event written above remains.
                thr.Start();
            }
            catch (Exception e)
            {
                LogUtilCLP.Trace(e.ToString());
            }

            LogUtilCLP.Trace(String.Format(Resource.MethodEnd, CommonConstant.className_ActionScript,
                CommonConstant.methodName_Execute));
        }

        /// <summary>
        /// Divide the script
        /// </summary>
        /// <param name="str">Script information</param>
        /// <param name="cmdName">Script name</param>
        /// <param name="arguments">Argument of the script</param>
        private static void AnalyzeCommandLine(string str, out string cmdName, out string arguments)
        {
            LogUtilCLP.Trace(String.Format(Resource.MethodStart, CommonConstant.className_ActionScript,
                CommonConstant.methodName_AnalyzeCommandLine));
            string[] separateString = new string[2];

            separateString = SeparateScript(str);
            // Quote characters are removed after the split, so a quoted script path may contain
            // spaces; quotes in the argument part are kept.
            cmdName = separateString[0].Replace("\"","");
            arguments = separateString[1];
            LogUtilCLP.Trace(String.Format(Resource.MethodEnd, CommonConstant.className_ActionScript,
                CommonConstant.methodName_AnalyzeCommandLine));
        }
        /// <summary>
        /// Divide the script
        /// </summary>
        /// <param name="str">Script information</param>
        /// <returns>Character string after division</returns>
        private static string[] SeparateScript(string str)
        {
            LogUtilCLP.Trace(String.Format(Resource.MethodStart, CommonConstant.className_ActionScript,
                CommonConstant.methodName_SeparateScript));
            string[] result = new string[2];

            // Group 1 is either a double-quoted run, taken lazily up to the first closing quote,
            // or a run of non-space characters; group 2 is everything after the spaces that
            // follow. For example, "C:\My Tools\run.bat" -a 1 gives group 1 as the quoted path and
            // group 2 as -a 1, while C:\run.bat x gives C:\run.bat and x.
            Regex r = new Regex("(\"[\\s\\S]+?\"|\\S*) *(.*)");

            Match m = r.Match(str.TrimStart());
            
            if (m.Success == false)
            {
                result[0] = "";
                result[1] = "";
            }
            else
            {
                result[0] = m.Groups[1].ToString().Trim();
                // Both parts are trimmed, so trailing spaces after the argument are dropped.
                result[1] = m.Groups[2].ToString().Trim();
            }
            LogUtilCLP.Trace(String.Format(Resource.MethodEnd, CommonConstant.className_ActionScript,
                CommonConstant.methodName_SeparateScript));
            return result;
        }
    }
}
