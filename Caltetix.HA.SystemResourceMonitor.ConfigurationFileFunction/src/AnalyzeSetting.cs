using System.Collections.Generic;

namespace Caltetix.HA.SystemResourceMonitor.ConfigurationFileFunction
{
    /// <summary>
    /// Threshold check settings for one key: threshold values, scope values and check types keyed
    /// by name.
    /// </summary>
    public class AnalyzeSetting
    {
        /// <summary>
        /// 閾値検査対象のキー名
        /// </summary>
        private string keyName;

        /// <summary>
        /// 閾値検査対象の閾値定義
        /// </summary>
        private Values valuesConfig;

        /// <summary>
        /// 閾値検査対象の対象定義
        /// </summary>
        private Values scopeConfig;

        /// <summary>
        /// 閾値検査対象の検査方法定義
        /// </summary>
        private Dictionary<string, ParameterSetting> checkTypeConfig;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="key">閾値検査対象のキー名</param>
        /// <param name="values">閾値検査対象の閾値定義</param>
        /// <param name="scope">閾値検査対象の対象定義</param>
        /// <param name="checkType">閾値検査対象の検査方法定義</param>
        public AnalyzeSetting(string key, Values values, Values scope, Dictionary<string, ParameterSetting> checkType)
        {
            this.keyName = key;
            this.valuesConfig = values;
            this.scopeConfig = scope;
            this.checkTypeConfig = checkType;
        }

        /// <summary>
        /// キー名を取得
        /// </summary>
        /// <returns>キー名</returns>
        public string GetKeyName()
        {
            return keyName;
        }

        /// <summary>
        /// 閾値設定値のキー名一覧を取得
        /// </summary>
        /// <returns>キー名一覧</returns>
        public List<string> GetValuesKeyName()
        {
            return valuesConfig.GetKeyName();
        }

        /// <summary>
        /// 閾値設定値を取得
        /// </summary>
        /// <param name="key">キー名</param>
        /// <returns>閾値設定値</returns>
        public string GetValue(string key)
        {
            return valuesConfig.GetValue(key);
        }

        /// <summary>
        /// 対象設定値を取得
        /// </summary>
        /// <param name="key">キー名</param>
        /// <returns>対象設定値</returns>
        public string GetScope(string key)
        {
            return scopeConfig.GetValue(key);
        }

        /// <summary>
        /// 対象設定値を取得
        /// </summary>
        /// <returns>対象設定値</returns>
        public Values GetScopes()
        {
            // Returns the held Values object, not a copy.
            return scopeConfig;
        }

        /// <summary>
        /// 検査方法のキー名一覧を取得
        /// </summary>
        /// <returns>キー名一覧</returns>
        public List<string> GetCheckTypeKeyName()
        {
            // Copies the keys, so adding to or removing from the result leaves the dictionary
            // unchanged; order follows the dictionary.
            return new List<string>(checkTypeConfig.Keys);
        }

        /// <summary>
        /// 検査方法設定値を取得
        /// </summary>
        /// <param name="keyName">キー名</param>
        /// <returns>検査方法設定値</returns>
        public ParameterSetting GetCheckType(string keyName)
        {
            // The dictionary indexer throws KeyNotFoundException for an unknown name and
            // ArgumentNullException for null; check with GetCheckTypeKeyName first.
            return checkTypeConfig[keyName];
        }
    }
}
