using System;
using System.Collections.Generic;
using System.Linq;

namespace Caltetix.HA.SystemResourceMonitor.ConfigurationFileFunction
{
    /// <summary>
    /// Wraps the Values, Actions and Mountpoint sections of one parsed configuration file.
    /// </summary>
    public class Analyze
    {
        /// <summary>
        /// Values項目定義
        /// </summary>
        private Values valuesConfig;

        /// <summary>
        /// Actions項目定義
        /// </summary>
        private Values actionsConfig;

        /// <summary>
        /// Mountpoint項目定義
        /// </summary>
        private List<OptionValues> mountpointConfig;


        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="values">Values項目定義</param>
        /// <param name="actions">Actions項目定義</param>
        /// <param name="mountpoint">Mountpoint項目定義</param>
        public Analyze(Values values, Values actions, List<OptionValues> mountpoint)
        {
            this.valuesConfig = values;
            this.actionsConfig = actions;
            this.mountpointConfig = mountpoint;
        }

        /// <summary>
        /// Values値取得
        /// </summary>
        /// <param name="keyName">キー名</param>
        /// <returns>値</returns>
        public string GetValue(string keyName)
        {
            return valuesConfig.GetValue(keyName);
        }

        /// <summary>
        /// Valuesキー名一覧取得
        /// </summary>
        /// <returns>キー名一覧</returns>
        public List<string> GetValuesKeyName()
        {
            return valuesConfig.GetKeyName();
        }

        /// <summary>
        /// Actions値取得
        /// </summary>
        /// <param name="keyName">キー名</param>
        /// <returns>値</returns>
        public string GetActions(string keyName)
        {
            return actionsConfig.GetValue(keyName);
        }

        /// <summary>
        /// Actionsキー名一覧取得
        /// </summary>
        /// <returns>キー名一覧</returns>
        public List<string> GetActionsKeyName()
        {
            return actionsConfig.GetKeyName();
        }

        /// <summary>
        /// マウントポイント一覧取得
        /// </summary>
        /// <returns>マウントポイント一覧</returns>
        public List<OptionValues> GetMountpoint()
        {
            // Returns the stored list itself, so changes made by the caller show up here.
            return mountpointConfig;
        }

        /// <summary>
        /// マウントポイント更新
        /// </summary>
        /// <param name="index">インデックス</param>
        /// <param name="value">マウントポイントデータ</param>
        public void UpdateMountpoint(int index, OptionValues value)
        {
            // An out-of-range index, negative or at least Count, is ignored without an error.
            if (index >= 0 && index < mountpointConfig.Count())
            {
                // Replaces the whole entry; the replaced object is no longer held here.
                mountpointConfig[index] = value;
            }
        }

        /// <summary>
        /// マウントポイント値更新
        /// </summary>
        /// <param name="index">インデックス</param>
        /// <param name="keyName">キー名</param>
        /// <param name="value">更新値</param>
        public void SetMountpointValue(int index, string keyName, string value)
        {
            // Same range rule as UpdateMountpoint; an invalid index is ignored.
            if (index >= 0 && index < mountpointConfig.Count())
            {
                // Edits the held entry in place, so any caller holding it from GetMountpoint sees
                // the change.
                mountpointConfig[index].SetValue(keyName, value);
            }
        }

        /// <summary>
        /// マウントポイントパラメータ値更新
        /// </summary>
        /// <param name="index">インデックス</param>
        /// <param name="parentKeyName">親キー名</param>
        /// <param name="childKeyName">子キー名</param>
        /// <param name="value">更新値</param>
        public void SetMountpointParameterValue(int index, string parentKeyName, string childKeyName, string value)
        {
            if (index >= 0 && index < mountpointConfig.Count())
            {
                // Same range rule; the parent and child keys go to the entry unchanged.
                mountpointConfig[index].setParameter(parentKeyName, childKeyName, value);
            }
        }

        /// <summary>
        /// マウントポイント削除
        /// </summary>
        /// <param name="index">インデックス</param>
        public void DeleteMountpoint(int index)
        {
            // Indexes above the removed one shift down by one, so callers looping by index should
            // go from the end.
            if (index >= 0 && index < mountpointConfig.Count())
            {
                mountpointConfig.RemoveAt(index);
            }
        }
    }
}
