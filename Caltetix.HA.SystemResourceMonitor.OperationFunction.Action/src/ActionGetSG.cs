using System;
using System.Linq;
using Caltetix.HA.MidBase.Util;
using Caltetix.HA.SystemResourceMonitor.ConfigurationFileFunction;
using Caltetix.HA.SystemResourceMonitor.CommonFunction;
namespace Caltetix.HA.SystemResourceMonitor.OperationFunction
{
    /// <summary>
    /// Get action config
    /// </summary>
    public class ActionGetSG
    {
        /// <summary>
        /// Get the SG from Analyze
        /// </summary>
        /// <param name="category">ActionConfig value</param>
        /// <param name="actionName">Action value</param>
        /// <param name="haSrmAnalyze">HaSrmAnalyze</param>
        /// <returns>SG parameter</returns>
        public static string ActionConfig(string category, string actionName, HaSrmAnalyze haSrmAnalyze)
        {
            string sgName;
            // GetValue is called outside the try, so a failure to find category reaches the caller,
            // while a failure inside GetActions for actionName returns null.
            Analyze analyzeNode = haSrmAnalyze.GetValue(category);
            try
            {
                sgName = analyzeNode.GetActions(actionName);
                LogUtilCLP.Trace(String.Format(Resource.ActionTagValue,category,actionName,sgName));
            }
            catch
            {
                // Every exception is caught, so callers cannot tell a missing action from any
                // other error and must check the result for null.
                sgName = null;
                LogUtilCLP.Trace(String.Format(Resource.ActionTagEmpty,category,actionName));
            }
            return sgName;
        }
        /// <summary>
        /// Get the SG from Analyze of system resource
        /// </summary>
        /// <param name="keyName">ActionConfig value</param>
        /// <param name="haSrmAnalyze">HaSrmAnalyze</param>
        /// <returns>SG parameter</returns>
        public static string ActionAnalyzeConfig(string keyName, HaSrmAnalyze haSrmAnalyze)
        {
            // This looks up the SYSTEM_LIMIT section directly and has no try, so a missing key
            // throws straight back to the caller.
            string checkRate = haSrmAnalyze.GetValue("SYSTEM_LIMIT").GetValue(keyName);
            LogUtilCLP.Trace(String.Format(Resource.SystemCheckRate, keyName, checkRate));
            return checkRate;
        }

    }
}
