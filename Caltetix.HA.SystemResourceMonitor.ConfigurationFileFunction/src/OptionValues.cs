using System;
using System.Collections.Generic;
using System.Linq;

namespace Caltetix.HA.SystemResourceMonitor.ConfigurationFileFunction
{
    /// <summary>
    /// option parameter class
    /// </summary>
    public class OptionValues
    {
        /// <summary>
        /// parameter data.
        /// </summary>
        Values valuesConfig;
        Dictionary<string, Values> parameterConfig;
        /// <summary>
        /// constructor.
        /// </summary>
        /// <param name="values">Values.</param>
        /// <param name="parameter">parameter.</param>
        public OptionValues(Values values, Dictionary<string, Values> parameter)
        {
            // The Values object is kept by reference, so SetValue below writes into the caller's
            // object.
            valuesConfig = values;
            // The dictionary is kept by reference, so setParameter adds entries to the caller's
            // dictionary as well.
            parameterConfig = parameter;
        }

        /// <summary>
        /// parameter value acquire.
        /// </summary>
        /// <param name="keyName">key name.</param>
        public string GetValue(string keyName)
        {
            return valuesConfig.GetValue(keyName);
        }

        /// <summary>
        /// parameter value acquire.
        /// </summary>
        /// <param name="parentKey">parent key name.</param>
        /// <param name="childKey">child key name.</param>
        public string GetParameter(string parentKey, string childKey)
        {
            // It throws if the parent key is missing. Values.GetValue also throws if the child key
            // is missing.
            return parameterConfig[parentKey].GetValue(childKey);
        }

        /// <summary>
        /// value set.
        /// </summary>
        /// <param name="keyName">key name.</param>
        /// <param name="value">value.</param>
        public void SetValue(string keyName, string value)
        {
            valuesConfig.SetValue(keyName, value);
        }

        /// <summary>
        /// parameter value set.
        /// </summary>
        /// <param name="parentKeyName">parent key name.</param>
        /// <param name="childKeyName">child key name.</param>
        /// <param name="value">value.</param>
        public void setParameter(string parentKeyName, string childKeyName, string value)
        {
            // For an existing parent, the child value is added or overwritten in place.
            if (parameterConfig.Keys.Contains(parentKeyName))
            {
                parameterConfig[parentKeyName].SetValue(childKeyName, value);
            }
            else
            {
                // For a new parent, a fresh Values is created and holds the first child value, so
                // a parent entry always has at least one child.
                Values paramDict = new Values();
                paramDict.SetValue(childKeyName, value);
                parameterConfig[parentKeyName] = paramDict;
            }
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
        /// get all parameter key name.
        /// </summary>
        /// <returns>parameter.</returns>
        public List<string> GetParameterKeyName()
        {
            // This returns a snapshot of the keys, which is safe to enumerate while parameters are
            // being added.
            return new List<string>(parameterConfig.Keys);
        }

        /// <summary>
        /// get all parameter key name.
        /// </summary>
        /// <returns>parameter.</returns>
        public List<string> GetParameterChildKeyName(string parentKey)
        {
            // It throws KeyNotFoundException for an unknown parent key.
            return parameterConfig[parentKey].GetKeyName();
        }
    }
}
