using System.Collections.Generic;

namespace Caltetix.HA.SystemResourceMonitor.ConfigurationFileFunction
{
    /// <summary>
    /// parameter settings class.
    /// </summary>
    public class ParameterSetting
    {
        /// <summary>
        /// parameter data.
        /// </summary>
        Values valuesConfig;

        /// <summary>
        /// scope data.
        /// </summary>
        Values scopeConfig;

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="values">parameter data.</param>
        /// <param name="scope">scope data.</param>
        public ParameterSetting(Values values, Values scope)
        {
            // Both objects are stored without copying. GetValues and GetScopes hand back these
            // same instances, so callers share them with this setting.
            valuesConfig = values;
            scopeConfig = scope;
        }

        /// <summary>
        /// get all values key name.
        /// </summary>
        /// <returns>values.</returns>
        public List<string> GetValuesKeyName()
        {
            //Acquire category ramol data key name.
            return valuesConfig.GetKeyName();
        }

        /// <summary>
        /// parameter value acquire.
        /// </summary>
        /// <param name="key">key name.</param>
        /// <returns>parameter value.</returns>
        public string GetValue(string key)
        {
            //Parameter value acquire.
            return valuesConfig.GetValue(key);
        }

        /// <summary>
        /// get all parameter values.
        /// </summary>
        /// <returns>parameter values.</returns>
        public Values GetValues()
        {
            //Parameter value acquire.
            return valuesConfig;
        }

        /// <summary>
        /// scopes acquire.
        /// </summary>
        /// <param name="key">key name.</param>
        /// <returns>parameter value.</returns>
        public string GetScope(string key)
        {
            //Scopes value acquire.
            return scopeConfig.GetValue(key);
        }

        /// <summary>
        /// get scopes data.
        /// </summary>
        /// <returns>scopes data.</returns>
        public Values GetScopes()
        {
            //Scopes value acquire.
            return scopeConfig;
        }
    }
}
