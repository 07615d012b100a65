/*
 * Pairs an exclusion mode, fixed at construction, with a name list that SetName appends to;
 * GetName returns a copy, so changes to it never reach the stored list.
 */
using System.Collections.Generic;
using Caltetix.HA.SystemResourceMonitor.CommonFunction;

namespace Caltetix.HA.SystemResourceMonitor.ConfigurationFileFunction
{
    public class ActionProcess : IConfig
    {
        public ActionProcessMode Exclusion { get; private set; }

        private List<string> actionProcessNameList;

        public ActionProcess(ActionProcessMode exclusion)
        {
            this.actionProcessNameList = new List<string>();
            this.Exclusion = exclusion;
        }

        public void SetName(string name)
        {
            // Duplicates are kept; no check runs.
            this.actionProcessNameList.Add(name);
        }

        public List<string> GetName()
        {
            return new List<string>(this.actionProcessNameList);
        }
    }
}
