using System;
using System.Collections.Generic;
using Caltetix.HA.MidBase.Util;
using Caltetix.HA.MidBase.Provider;
using Caltetix.HA.SystemResourceMonitor.CommonFunction;
using Caltetix.HA.SystemResourceMonitor.ConfigurationFileFunction;

namespace Caltetix.HA.SystemResourceMonitor.OperationFunction
{
    /// <summary>
    /// The Action factory class
    /// </summary>
    public class ActionProviderBase : ProviderBase, IActionFactory, IOperationFactory
    {
        /// <summary>
        /// Generate an action instance.
        /// </summary>
        /// <param name="analyzeResult">The analyze list of the process resource</param>
        /// <param name="analyzeSystemResult">The analyze of the system resource</param>
        /// <param name="diskResultList">The analyze of the disk resource on the leak</param>
        /// <param name="diskCapacityResultList">The analyze of the disk resource usage rate</param>
        /// <param name="haSrmAnalyzeConfig">Analyze config</param>
        /// <returns>IAction</returns>
        public IAction Action(List<AnalyzeResult> analyzeResult, bool analyzeSystemResult, List<AnalyzeDiskResult> diskResultList
            , List<AnalyzeDiskResult> diskCapacityResultList, HaSrmAnalyze haSrmAnalyzeConfig)
        {
            // A new Action is built on every call, and the result lists are handed over without
            // being copied here.
            return new Action(analyzeResult, analyzeSystemResult, diskResultList, diskCapacityResultList, haSrmAnalyzeConfig);
        }
    }
}
