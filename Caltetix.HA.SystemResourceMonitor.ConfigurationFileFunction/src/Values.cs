using System;
using System.Collections.Generic;
using System.Linq;

namespace Caltetix.HA.SystemResourceMonitor.ConfigurationFileFunction
{
    /// <summary>
    /// parameter configured value class.
    /// </summary>
    public class Values
    {
        /// <summary>
        /// parameter configured value.
        /// </summary>
        Dictionary<string, string> valuesConfig;

        /// <summary>
        /// constructor.
        /// </summary>
        public Values()
        {
            // This starts empty. GetValue throws on any key that has not been set.
            valuesConfig = new Dictionary<string, string>();
        }

        /// <summary>
        /// value set.
        /// </summary>
        /// <param name="keyName">key name.</param>
        /// <param name="value">value.</param>
        public void SetValue(string keyName, string value)
        {
            // Setting an existing key overwrites its value, so the last write wins.
            valuesConfig[keyName] = value;
        }

        /// <summary>
        /// value acquire.
        /// </summary>
        /// <param name="keyName">key name.</param>
        /// <returns>value.</returns>
        public string GetValue(string keyName)
        {
            // A missing key throws KeyNotFoundException, not null. Check GetKeyName first when a
            // key is optional.
            return valuesConfig[keyName];
        }

        /// <summary>
        /// Category key acquisition.
        /// </summary>
        /// <returns>category key list.</returns>
        public List<string> GetKeyName()
        {
            //Acquire category key name.
            return new List<string>(valuesConfig.Keys);
        }

        /// <summary>
        /// Category value acquisition.
        /// </summary>
        /// <returns>category value.</returns>
        public List<string> GetValues()
        {
            //Acquire category value.
            return new List<string>(valuesConfig.Values);
        }

        /// <summary>
        /// value delete.
        /// </summary>
        /// <param name="keyName">key name.</param>
        public void DelValue(string keyName)
        {
            // Deleting a key that is not present does nothing and does not throw.
            if (valuesConfig.Keys.Contains(keyName))
            {
                valuesConfig.Remove(keyName);
            }
        }

        /// <summary>
        /// setting value delete.
        /// </summary>
        public void Clear()
        {
            // This removes every key. Objects holding a reference to this instance, such as
            // ParameterSetting or OptionValues, see it empty from then on.
            valuesConfig.Clear();
        }
    }
}
