using System;
using System.Collections.Generic;
using System.Linq;

namespace Caltetix.HA.SystemResourceMonitor.ConfigurationFileFunction
{
    /// <summary>
    /// analysis setting class.
    /// </summary>
    public class HaSrmSetting : IConfig
    {
        /// <summary>
        /// analysis setting data.
        /// </summary>
        Dictionary<string, ParameterSetting> haSrmSettingConfig;

        /// <summary>
        /// monitor option analysis setting data.
        /// </summary>
        Dictionary<string, Dictionary<string, ParameterSetting>> haSrmOptionSettingConfig;

        /// <summary>
        /// constructor.
        /// </summary>
        public HaSrmSetting()
        {
            // Both maps start empty, and every getter below indexes them directly, so asking for a
            // key that was never set throws KeyNotFoundException instead of returning null.
            haSrmSettingConfig = new Dictionary<string, ParameterSetting>();
            haSrmOptionSettingConfig = new Dictionary<string, Dictionary<string, ParameterSetting>>();
        }

        /// <summary>
        /// set analysis setting.
        /// </summary>
        /// <param name="keyName">key name.</param>
        /// <param name="setting">ParameterSetting.</param>
        public void SetValue(string keyName, ParameterSetting setting)
        {
            // The indexer replaces any setting already stored under the same key, so a duplicate
            // key means the last one set wins and no error is raised.
            haSrmSettingConfig[keyName] = setting;
        }

        /// <summary>
        /// set monitor option analysis setting.
        /// </summary>
        /// <param name="parentKey">parent key name.</param>
        /// <param name="childKey">child key name.</param>
        /// <param name="setting">ParameterSetting.</param>
        public void SetOptionValue(string parentKey, string childKey, ParameterSetting setting)
        {
            //A new value in the Dictionary you want to add to Respective to check if there is at or Dictionary in has been created is added.
            if (haSrmOptionSettingConfig.Keys.Contains(parentKey))
            {
                //If there is value to set the new value.
                haSrmOptionSettingConfig[parentKey][childKey] = setting;
            }
            else
            {
                //If there is no create a new Dictionary and add a new value.
                Dictionary<string, ParameterSetting> subSetting = new Dictionary<string, ParameterSetting>();
                // The inner map is created only when its first child is added, so a parent key
                // never maps to an empty dictionary through this method.
                subSetting[childKey] = setting;
                // A parent key that already exists takes the other branch and keeps its earlier
                // children; this assignment runs only for a new parent.
                haSrmOptionSettingConfig[parentKey] = subSetting;
            }
        }

        /// <summary>
        /// get all parameter values.
        /// </summary>
        /// <param name="keyName">key name.</param>
        /// <returns>set analysis setting.</returns>
        public Values GetValue(string keyName)
        {
            // This returns the Values object held inside the ParameterSetting, not a copy, so
            // changes the caller makes to it change the stored setting. It throws if the key was
            // never set.
            return haSrmSettingConfig[keyName].GetValues();
        }

        /// <summary>
        /// get monitor option parameter setting.
        /// </summary>
        /// <param name="parentKey">parent key name.</param>
        /// <param name="childKey">child key name.</param>
        /// <returns>set monitor option analysis setting.</returns>
        public ParameterSetting GetOptionValue(string parentKey, string childKey)
        {
            // It throws KeyNotFoundException if either the parent or the child key is missing. The
            // stored instance is returned, so it is shared with this map.
            return haSrmOptionSettingConfig[parentKey][childKey];
        }

        /// <summary>
        /// get all key name.
        /// </summary>
        /// <returns>category key name list.</returns>
        public List<string> GetKeyName()
        {
            //Acquire category key name.
            return new List<string>(this.haSrmSettingConfig.Keys);
        }

        /// <summary>
        /// get monitor option all key name.
        /// </summary>
        /// <returns>monitor option category key name list.</returns>
        public List<string> GetOptionKeyName()
        {
            //Acquire category key name.
            return new List<string>(haSrmOptionSettingConfig.Keys);
        }

        /// <summary>
        /// get monitor option all key name.
        /// </summary>
        /// <returns>monitor option parameter key name list.</returns>
        public List<string> GetOptionChildKeyName(string keyName)
        {
            //Acquire category key name.
            return new List<string>(haSrmOptionSettingConfig[keyName].Keys);
        }

        /// <summary>
        /// get scopes data.
        /// </summary>
        /// <param name="key">key name.</param>
        /// <returns>parameter value.</returns>
        public Values GetScopes(string key)
        {
            //Scopes value acquire.
            return this.haSrmSettingConfig[key].GetScopes();
        }

        /// <summary>
        /// get monitor option scopes data.
        /// </summary>
        /// <param name="parentKey">parent key name.</param>
        /// <param name="childKey">child key name.</param>
        /// <returns>scopes data.</returns>
        public Values GetOptionScopes(string parentKey, string childKey)
        {
            // Both keys must exist. The returned scope object is the stored one, so editing it
            // alters the ranges that later lookups see.
            return haSrmOptionSettingConfig[parentKey][childKey].GetScopes();
        }
    }
}
