using System.Collections.Generic;

namespace Caltetix.HA.SystemResourceMonitor.ConfigurationFileFunction
{
    /// <summary>
    /// 監視リソース 1 つ分の解析設定クラス (/root/monitor/種別@名前/parameters)。
    /// </summary>
    public class HaSrmAnalyze : IConfig
    {
        /// <summary>
        /// リソース名 (監視名)
        /// </summary>
        private string resourceName;

        /// <summary>
        /// リソース種別 (sraw/psrw)
        /// </summary>
        private string resourceType;

        /// <summary>
        /// カテゴリ名ごとの解析設定
        /// </summary>
        private Dictionary<string, Analyze> analyzeConfig;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="name">リソース名</param>
        /// <param name="type">リソース種別</param>
        /// <param name="analyze">カテゴリ名ごとの解析設定</param>
        public HaSrmAnalyze(string name, string type, Dictionary<string, Analyze> analyze)
        {
            this.resourceName = name;
            this.resourceType = type;
            this.analyzeConfig = analyze;
        }

        /// <summary>
        /// リソース名取得
        /// </summary>
        /// <returns>リソース名</returns>
        public string GetResourceName()
        {
            return resourceName;
        }

        /// <summary>
        /// リソース種別取得
        /// </summary>
        /// <returns>リソース種別 (sraw/psrw)</returns>
        public string GetResourceType()
        {
            return resourceType;
        }

        /// <summary>
        /// カテゴリの解析設定取得
        /// </summary>
        /// <param name="category">カテゴリ名 (MEMORY_LEAK など)</param>
        /// <returns>解析設定</returns>
        public Analyze GetValue(string category)
        {
            return analyzeConfig[category];
        }
    }
}
