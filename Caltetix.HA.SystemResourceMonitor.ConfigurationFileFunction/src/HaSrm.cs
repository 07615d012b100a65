using System.Collections.Generic;

namespace Caltetix.HA.SystemResourceMonitor.ConfigurationFileFunction
{
    /// <summary>
    /// SRA全体の設定クラス (/root/sra)。
    /// </summary>
    public class HaSrm : IConfig
    {
        /// <summary>
        /// 設定値 (/root/sra/キー名)
        /// </summary>
        private Values valuesConfig;

        /// <summary>
        /// オプション設定値 (/root/sra/オプション名/キー名)
        /// </summary>
        private Dictionary<string, Values> optionConfig;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="values">設定値</param>
        /// <param name="option">オプション設定値</param>
        public HaSrm(Values values, Dictionary<string, Values> option)
        {
            this.valuesConfig = values;
            this.optionConfig = option;
        }

        /// <summary>
        /// 設定値取得
        /// </summary>
        /// <param name="keyName">キー名</param>
        /// <returns>値</returns>
        public string GetValue(string keyName)
        {
            return valuesConfig.GetValue(keyName);
        }

        /// <summary>
        /// オプション設定値取得
        /// </summary>
        /// <param name="optionName">オプション名 (DISKCAPACITY)</param>
        /// <returns>オプション設定値</returns>
        public Values GetOptionValue(string optionName)
        {
            return optionConfig[optionName];
        }
    }
}
