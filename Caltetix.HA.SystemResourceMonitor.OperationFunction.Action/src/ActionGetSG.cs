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
        /// <param name="tag1">ActionConfig value</param>
        /// <param name="tag2">Action value</param>
        /// <param name="haSrmAnalyze">HaSrmAnalyze</param>
        /// <returns>SG parameter</returns>
        public static string ActionConfig(string tag1, string tag2, HaSrmAnalyze haSrmAnalyze)
        {
            string sgName;
            // GetValue is called outside the try, so a failure to find tag1 reaches the caller,
            // while a failure inside GetActions for tag2 returns null.
            Analyze analyzeNode = haSrmAnalyze.GetValue(tag1);
            try
            {
                sgName = analyzeNode.GetActions(tag2);
                LogUtilCLP.Trace(String.Format(Resource.ActionTagValue,tag1,tag2,sgName));
            }
            catch
            {
                // Every exception is caught, so callers cannot tell a missing action from any
                // other error and must check the result for null.
                sgName = null;
                LogUtilCLP.Trace(String.Format(Resource.ActionTagEmpty,tag1,tag2));
            }
            return sgName;
        }
        /// <summary>
        /// Get the SG from Analyze of system resource
        /// </summary>
        /// <param name="tag1">ActionConfig value</param>
        /// <param name="haSrmAnalyze">HaSrmAnalyze</param>
        /// <returns>SG parameter</returns>
        public static string ActionAnalyzeConfig(string tag1, HaSrmAnalyze haSrmAnalyze)
        {
            // This looks up the SYSTEM_LIMIT section directly and has no try, so a missing key
            // throws straight back to the caller.
            string checkRate = haSrmAnalyze.GetValue("SYSTEM_LIMIT").GetValue(tag1);
            LogUtilCLP.Trace(String.Format(Resource.SystemCheckRate, tag1, checkRate));
            return checkRate;
        }

    }
}
