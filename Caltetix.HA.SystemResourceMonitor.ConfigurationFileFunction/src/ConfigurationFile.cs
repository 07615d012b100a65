/*
 * Reads the cluster configuration and three policy files through the native clpxml library and
 * builds static snapshots from them. The snapshots hold global SRA settings, ignored and action
 * processes, and one HaSrmAnalyze per monitor resource. Load opens the library and reads policy
 * defaults and min/max ranges with ReadPolicy before anything else. It then reads each configured
 * value with ReadValues, which puts in the policy default whenever a value is missing, unreadable
 * or out of range. Every native read must happen inside Load, before its finally block unloads
 * what was opened. The public query methods read only the snapshot left by the last successful
 * Load.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;
using Caltetix.HA.MidBase.Util;
using Caltetix.HA.SystemResourceMonitor.CommonFunction;

namespace Caltetix.HA.SystemResourceMonitor.ConfigurationFileFunction
{
    /// <summary>
    /// 設定ファイル(clp.conf)とポリシーファイル(sra.pol, sraw.pol, psrw.pol)をCLP XMLで読み込み、保持するクラスです。
    /// 設定値が無い、または範囲外の場合はポリシーの既定値を使用します。
    /// </summary>
    public static class ConfigurationFile
    {
        #region CLP XML
        /// <summary>
        /// Every native call returns an int status compared against ClpXmlDefine codes, with
        /// CLP_XMLERR_SUCCESS meaning success.
        /// </summary>
        [DllImport("clpxml.dll")]
        private static extern int xmllib_init(string type);
        [DllImport("clpxml.dll")]
        private static extern int xmllib_term();
        [DllImport("clpxml.dll")]
        private static extern int xmllib_load_config(int reload);
        [DllImport("clpxml.dll")]
        private static extern int xmllib_unload_config();
        [DllImport("clpxml.dll")]
        private static extern int xmllib_load_policy(string type);
        [DllImport("clpxml.dll")]
        private static extern int xmllib_unload_policy(string type);
        [DllImport("clpxml.dll")]
        private static extern int xmllib_get_value(string path, int type, StringBuilder value, ref int psize);
        [DllImport("clpxml.dll")]
        private static extern int xmllib_enum_value(string path, IntPtr value, ref int psize);
        #endregion

        #region 設定パス・キー名
        /// <summary>SRA全体の設定パス</summary>
        private const string CONFIG_SRA = "/root/sra";
        /// <summary>監視リソース名一覧のパス({0}:種別)</summary>
        private const string CONFIG_MONITOR = "/root/monitor/{0}";
        /// <summary>監視リソースの設定パス({0}:種別, {1}:名前)</summary>
        private const string CONFIG_PARAMETERS = "/root/monitor/{0}@{1}/parameters";
        /// <summary>ポリシー(既定値・範囲)のパス</summary>
        private const string POLICY = "/root/policy";
        /// <summary>ディスク容量監視のカテゴリ名</summary>
        private const string DISKCAPACITY = "DISKCAPACITY";

        /// <summary>SRA全体のキー名</summary>
        private static readonly string[] GlobalKeys = { "OUTPUT_DATA_FILE_PATH", "MONITOR_INTERVAL", "ANALYZE_FILE_SIZE", "ANALYZE_FILE_NUM" };
        /// <summary>SRA全体のオプションごとのキー名</summary>
        private static readonly Dictionary<string, string[]> GlobalOptionKeys = new Dictionary<string, string[]>
        {
            { DISKCAPACITY, new[] { "MONITOR_DISK_CAPACITY", "ANALYZE_FILE_SIZE", "ANALYZE_FILE_NUM" } },
            { "ACTION_PROCESS", new[] { "MODE" } }
        };
        /// <summary>監視リソースのカテゴリごとのキー名</summary>
        private static readonly Dictionary<string, string[]> AnalyzeKeys = new Dictionary<string, string[]>
        {
            { "PROCESS", new[] { "NAME" } },
            { "MEMORY_LEAK", new[] { "MEMORY_LEAK_CHECK", "MEMORY_LEAK_CHECK_COUNT", "MEMORY_LEAK_CHECK_RATE" } },
            { "FILE_LEAK", new[] { "FILE_LEAK_CHECK", "FILE_LEAK_CHECK_COUNT" } },
            { "THREAD_LEAK", new[] { "THREAD_LEAK_CHECK", "THREAD_LEAK_CHECK_COUNT" } },
            { "CPU_LOAD", new[] { "CPU_LOAD_CHECK", "CPU_LOAD_CHECK_COUNT", "CPU_LOAD_CHECK_RATE" } },
            { "PROC_COUNT_LIMITED", new[] { "PROC_COUNT_LIMITED_CHECK", "PROC_COUNT_LIMITED_NUM" } },
            { "SYSTEM_LIMIT", new[] { "SYSTEM_LIMIT_CHECK", "SYS_CPU_CHECK_RATE", "SYS_CPU_CHECK_TIME", "SYS_MEMORY_CHECK_RATE",
                "SYS_MEMORY_CHECK_TIME", "SYS_SWAP_CHECK_RATE", "SYS_SWAP_CHECK_TIME" } },
            { DISKCAPACITY, new string[0] }
        };
        /// <summary>アクションのキー名</summary>
        private static readonly string[] ActionKeys = { "PRACTICE", "EVENTLOG_REPORT", "PROCESS_KILL", "SCRIPT_EXEC" };
        /// <summary>マウントポイントの判定種別</summary>
        private static readonly string[] MountpointParameters = { CheckType.RATE.ToString(), CheckType.SIZE.ToString() };
        /// <summary>マウントポイントの判定種別ごとのキー名</summary>
        private static readonly string[] MountpointKeys = { "CHECK", "NOTICE_CHECK", "NOTICE_CHECK_COUNT", "WARNING_CHECK" };
        #endregion

        #region プロパティ
        /// <summary>SRA全体の設定</summary>
        public static HaSrm HaSrmConfig { get; private set; }

        /// <summary>監視リソースごとの解析設定</summary>
        public static List<HaSrmAnalyze> HaSrmAnalyzeConfigList { get; private set; }

        /// <summary>監視対象外プロセス</summary>
        public static IgnoreProcess IgnoreProcessConfig { get; private set; }

        /// <summary>プロセス強制終了の許可/拒否プロセス</summary>
        public static ActionProcess ActionProcessConfig { get; private set; }
        #endregion

        #region 公開メソッド
        /// <summary>
        /// 設定ファイルとポリシーファイルを読み込みます。(起動時・再読込時)
        /// 失敗した場合はエラーをログに出力し、読み込み済みの設定を保持します。
        /// </summary>
        /// <returns>true:成功 false:失敗</returns>
        public static bool Load()
        {
            LogUtilCLP.Trace("ConfigurationFile.Load " + Resource.MethodStart);
            // Each bit is set only after its step succeeds, so the finally block undoes exactly
            // the steps that completed, in reverse order, whether Load returns early, finishes or
            // throws.
            XmlInitFlag flag = 0;
            try
            {
                // An early false return leaves the previous configuration in place, because the
                // four properties are assigned only at the very end.
                if (!IsSuccess(xmllib_init(Common.CLP_TYPE_SRA), Common.CLP_TYPE_SRA, "xmllib_init"))
                {
                    return false;
                }
                flag |= XmlInitFlag.HASRM_XML_INIT;

                LogUtilCLP.Trace(string.Format(Resource.FileReadStart, "clp.conf"));
                if (!IsSuccess(xmllib_load_config((int)ClpXmlDefine.CLP_XMLCOF_TYPE_NORELOAD), "clp.conf", "xmllib_load_config"))
                {
                    return false;
                }
                flag |= XmlInitFlag.HASRM_XML_LOAD_CONFIG;

                if (!IsSuccess(xmllib_load_policy(Common.CLP_TYPE_SRA), Common.CLP_TYPE_SRA, "xmllib_load_policy"))
                {
                    return false;
                }
                flag |= XmlInitFlag.HASRM_XML_LOAD_POLICY_SRA;
                if (!IsSuccess(xmllib_load_policy(Common.CLP_TYPE_MON_SRAW), Common.CLP_TYPE_MON_SRAW, "xmllib_load_policy"))
                {
                    return false;
                }
                flag |= XmlInitFlag.HASRM_XML_LOAD_POLICY_SRAW;
                if (!IsSuccess(xmllib_load_policy(Common.CLP_TYPE_MON_PSRW), Common.CLP_TYPE_MON_PSRW, "xmllib_load_policy"))
                {
                    return false;
                }
                flag |= XmlInitFlag.HASRM_XML_LOAD_POLICY_PSRW;

                // Policies come first because every ReadValues call below needs their defaults and
                // ranges.
                HaSrmSetting setting = ReadPolicy();

                // SRA全体
                Dictionary<string, Values> option = new Dictionary<string, Values>();
                foreach (KeyValuePair<string, string[]> keys in GlobalOptionKeys)
                {
                    ParameterSetting optionSetting = setting.GetOptionValue(Common.CLP_TYPE_SRA, keys.Key);
                    // One Values per GlobalOptionKeys entry, read for example from
                    // /root/sra/DISKCAPACITY/MONITOR_DISK_CAPACITY, so option always holds both
                    // DISKCAPACITY and ACTION_PROCESS.
                    option[keys.Key] = ReadValues(CONFIG_SRA + "/" + keys.Key, keys.Value, optionSetting.GetValues(), optionSetting.GetScopes());
                }
                // The global keys are read directly under /root/sra and checked against the SRA
                // policy ranges.
                HaSrm haSrm = new HaSrm(ReadValues(CONFIG_SRA, GlobalKeys, setting.GetValue(Common.CLP_TYPE_SRA), setting.GetScopes(Common.CLP_TYPE_SRA)), option);

                // 監視対象外プロセス
                IgnoreProcess ignoreProcess = new IgnoreProcess();
                // The ignore list has no policy default; ReadList keeps only entries with a
                // non-empty NAME.
                foreach (string name in ReadList(CONFIG_SRA + "/IGNORE_PROCESS/list"))
                {
                    ignoreProcess.SetName(name);
                }

                // プロセス強制終了の許可/拒否プロセス
                ActionProcessMode mode;
                // MODE has already been range-checked or defaulted by ReadValues, but it may still
                // be text that is not an ActionProcessMode name.
                string modeValue = option["ACTION_PROCESS"].GetValue("MODE");
                if (!Enum.TryParse(modeValue, out mode))
                {
                    LogUtilCLP.Warn(string.Format(Resource.ValueError, CONFIG_SRA + "/ACTION_PROCESS/MODE = " + modeValue) + ". " + Resource.ParameterIsInvaidFormat);
                    // If the policy default does not parse either, TryParse leaves mode at the
                    // enum's zero value.
                    Enum.TryParse(DefaultValue(setting.GetOptionValue(Common.CLP_TYPE_SRA, "ACTION_PROCESS").GetValues(), "MODE"), out mode);
                }
                ActionProcess actionProcess = new ActionProcess(mode);
                foreach (string name in ReadList(CONFIG_SRA + "/ACTION_PROCESS/list"))
                {
                    actionProcess.SetName(name);
                }

                // 監視リソース
                List<HaSrmAnalyze> haSrmAnalyzeList = new List<HaSrmAnalyze>();
                // All sraw monitors are read before all psrw monitors, each in the order
                // EnumXmlValue returns their names.
                foreach (string type in new[] { Common.CLP_TYPE_MON_SRAW, Common.CLP_TYPE_MON_PSRW })
                {
                    foreach (string name in EnumXmlValue(string.Format(CONFIG_MONITOR, type)))
                    {
                        haSrmAnalyzeList.Add(ReadMonitor(type, name, setting));
                    }
                }

                // Reached only after every read above succeeded; an exception or early return
                // leaves the previous snapshot untouched.
                HaSrmConfig = haSrm;
                IgnoreProcessConfig = ignoreProcess;
                ActionProcessConfig = actionProcess;
                HaSrmAnalyzeConfigList = haSrmAnalyzeList;
                return true;
            }
            finally
            {
                if ((flag & XmlInitFlag.HASRM_XML_LOAD_POLICY_PSRW) != 0)
                {
                    xmllib_unload_policy(Common.CLP_TYPE_MON_PSRW);
                }
                if ((flag & XmlInitFlag.HASRM_XML_LOAD_POLICY_SRAW) != 0)
                {
                    xmllib_unload_policy(Common.CLP_TYPE_MON_SRAW);
                }
                if ((flag & XmlInitFlag.HASRM_XML_LOAD_POLICY_SRA) != 0)
                {
                    xmllib_unload_policy(Common.CLP_TYPE_SRA);
                }
                if ((flag & XmlInitFlag.HASRM_XML_LOAD_CONFIG) != 0)
                {
                    xmllib_unload_config();
                }
                if ((flag & XmlInitFlag.HASRM_XML_INIT) != 0)
                {
                    xmllib_term();
                }
                LogUtilCLP.Trace("ConfigurationFile.Load " + Resource.MethodEnd);
            }
        }

        /// <summary>
        /// 指定した種別の監視リソース名一覧を取得します。
        /// </summary>
        /// <param name="type">種別(sraw/psrw)</param>
        /// <returns>監視リソース名一覧</returns>
        public static List<string> GetResourceListByConfiguration(string type)
        {
            // Requires a successful Load first, since HaSrmAnalyzeConfigList is null until then.
            List<string> resourceList = new List<string>();
            foreach (HaSrmAnalyze haSrmAnalyze in HaSrmAnalyzeConfigList)
            {
                if (haSrmAnalyze.GetResourceType() == type)
                {
                    resourceList.Add(haSrmAnalyze.GetResourceName());
                }
            }
            return resourceList;
        }

        /// <summary>
        /// 監視リソースのディスク容量監視にドライブ(マウントポイント)が設定されているか判定します。
        /// </summary>
        /// <param name="drive">ドライブ名</param>
        /// <param name="resourceName">監視リソース名</param>
        /// <returns>true:設定されている false:設定されていない</returns>
        public static bool IsContainDrive(string drive, string resourceName)
        {
            // Trailing separators and case are ignored on both sides, so with a backslash
            // separator the mount point C:\ matches drive c:.
            char[] separator = { System.IO.Path.DirectorySeparatorChar };
            foreach (HaSrmAnalyze haSrmAnalyze in HaSrmAnalyzeConfigList)
            {
                if (haSrmAnalyze.GetResourceName() != resourceName)
                {
                    continue;
                }
                // ReadMonitor builds an Analyze for every AnalyzeKeys category, DISKCAPACITY
                // included, so each resource from Load has one; all resources with a matching name
                // are searched.
                foreach (OptionValues mountpoint in haSrmAnalyze.GetValue(DISKCAPACITY).GetMountpoint())
                {
                    if (string.Equals(mountpoint.GetValue("MOUNT_POINT").TrimEnd(separator), drive.TrimEnd(separator), StringComparison.OrdinalIgnoreCase))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        #endregion

        #region 非公開メソッド
        /// <summary>
        /// ポリシーの既定値と範囲を読み込みます。(/root/policy/カテゴリ/キー/default, min, max)
        /// </summary>
        private static HaSrmSetting ReadPolicy()
        {
            // The result keys the SRA type to the global keys, each GlobalOptionKeys entry to an
            // SRA option, and each AnalyzeKeys category to its keys. It also keys RATE and SIZE to
            // DISKCAPACITY options read with MountpointKeys. DISKCAPACITY itself has no keys, so
            // its plain setting is empty.
            HaSrmSetting setting = new HaSrmSetting();
            setting.SetValue(Common.CLP_TYPE_SRA, ReadPolicySetting(POLICY + "/" + Common.CLP_TYPE_SRA, GlobalKeys));
            foreach (KeyValuePair<string, string[]> keys in GlobalOptionKeys)
            {
                setting.SetOptionValue(Common.CLP_TYPE_SRA, keys.Key, ReadPolicySetting(POLICY + "/" + Common.CLP_TYPE_SRA + "/" + keys.Key, keys.Value));
            }
            foreach (KeyValuePair<string, string[]> keys in AnalyzeKeys)
            {
                setting.SetValue(keys.Key, ReadPolicySetting(POLICY + "/" + keys.Key, keys.Value));
            }
            foreach (string parameter in MountpointParameters)
            {
                setting.SetOptionValue(DISKCAPACITY, parameter, ReadPolicySetting(POLICY + "/" + DISKCAPACITY + "/" + parameter, MountpointKeys));
            }
            return setting;
        }

        /// <summary>
        /// キーごとの既定値と範囲(キー名/min, キー名/max)を読み込みます。
        /// </summary>
        private static ParameterSetting ReadPolicySetting(string path, string[] keys)
        {
            // Defaults and ranges are kept in separate Values. Range entries use the key plus /min
            // or /max, such as MONITOR_INTERVAL/max, which is the form CheckScope looks up.
            Values values = new Values();
            Values scope = new Values();
            foreach (string key in keys)
            {
                string value;
                // Only a success code counts; any other code, a missing path included, leaves that
                // default or bound out.
                if (GetXmlValue(path + "/" + key + "/default", out value) == (int)ClpXmlDefine.CLP_XMLERR_SUCCESS)
                {
                    values.SetValue(key, value);
                }
                foreach (string limit in new[] { "min", "max" })
                {
                    if (GetXmlValue(path + "/" + key + "/" + limit, out value) == (int)ClpXmlDefine.CLP_XMLERR_SUCCESS)
                    {
                        scope.SetValue(key + "/" + limit, value);
                    }
                }
            }
            return new ParameterSetting(values, scope);
        }

        /// <summary>
        /// 監視リソース 1 つ分の全カテゴリを読み込みます。
        /// </summary>
        private static HaSrmAnalyze ReadMonitor(string type, string name, HaSrmSetting setting)
        {
            // Type T and name N give /root/monitor/T@N/parameters, and each category is read
            // beneath that path.
            string parametersPath = string.Format(CONFIG_PARAMETERS, type, name);
            Dictionary<string, Analyze> analyze = new Dictionary<string, Analyze>();
            foreach (KeyValuePair<string, string[]> keys in AnalyzeKeys)
            {
                string categoryPath = parametersPath + "/" + keys.Key;
                Values values = ReadValues(categoryPath, keys.Value, setting.GetValue(keys.Key), setting.GetScopes(keys.Key));

                // 設定されていないアクションは持たない
                Values actions = new Values();
                // Actions get no policy default and no range check, and any non-success code, not
                // only a missing path, leaves the action out.
                foreach (string action in ActionKeys)
                {
                    string value;
                    if (GetXmlValue(categoryPath + "/actions/" + action, out value) == (int)ClpXmlDefine.CLP_XMLERR_SUCCESS)
                    {
                        actions.SetValue(action, value);
                    }
                }

                List<OptionValues> mountpoints = new List<OptionValues>();
                if (keys.Key == DISKCAPACITY)
                {
                    // Each mountpoint element is addressed as mountpoint@ plus its name attribute;
                    // one with a missing or empty MOUNT_POINT is skipped with a warning instead of
                    // failing the load.
                    foreach (string index in EnumXmlValue(categoryPath + "/mountpoint"))
                    {
                        string mountpointPath = categoryPath + "/mountpoint@" + index;
                        string mountPoint;
                        if (GetXmlValue(mountpointPath + "/MOUNT_POINT", out mountPoint) != (int)ClpXmlDefine.CLP_XMLERR_SUCCESS || mountPoint.Length == 0)
                        {
                            LogUtilCLP.Warn(Resource.MountpointIsIllegal.Trim() + " " + mountpointPath);
                            continue;
                        }
                        Values mountpointValues = new Values();
                        mountpointValues.SetValue("MOUNT_POINT", mountPoint);
                        Dictionary<string, Values> parameter = new Dictionary<string, Values>();
                        foreach (string checkType in MountpointParameters)
                        {
                            ParameterSetting optionSetting = setting.GetOptionValue(DISKCAPACITY, checkType);
                            // Both RATE and SIZE sections are read for each mount point with the
                            // matching DISKCAPACITY policy, so the parameter map always has both.
                            parameter[checkType] = ReadValues(mountpointPath + "/" + checkType, MountpointKeys, optionSetting.GetValues(), optionSetting.GetScopes());
                        }
                        mountpoints.Add(new OptionValues(mountpointValues, parameter));
                    }
                }
                // Every AnalyzeKeys category gets an entry even when nothing is configured for it,
                // and then it holds only policy defaults.
                analyze[keys.Key] = new Analyze(values, actions, mountpoints);
            }
            return new HaSrmAnalyze(name, type, analyze);
        }

        /// <summary>
        /// パス配下のキーの値を読み込みます。値が無い、または範囲外のキーはポリシーの既定値になります。
        /// </summary>
        private static Values ReadValues(string path, string[] keys, Values defaults, Values scope)
        {
            // Every key in keys gets a value: the configured one when it reads and passes
            // CheckScope, otherwise the policy default, or an empty string when the policy has
            // none. Only the log level depends on the cause: a warning for a rejected value, a
            // trace for a missing path, an error for other library failures.
            Values values = new Values();
            foreach (string key in keys)
            {
                string keyPath = path + "/" + key;
                string value;
                int ret = GetXmlValue(keyPath, out value);
                if (ret == (int)ClpXmlDefine.CLP_XMLERR_SUCCESS)
                {
                    string error = CheckScope(value, key, scope);
                    if (error == null)
                    {
                        values.SetValue(key, value);
                        continue;
                    }
                    LogUtilCLP.Warn(string.Format(Resource.ValueError, keyPath + " = " + value) + ". " + error);
                }
                else if (ret == (int)ClpXmlDefine.CLP_XMLERR_NOTEXIST_PATH)
                {
                    LogUtilCLP.Trace(string.Format(Resource.KeyValueNotFound, keyPath));
                }
                else
                {
                    LogUtilCLP.Error(string.Format(Resource.ClpXmlFuncError, keyPath, "xmllib_get_value", ret));
                }
                // Reached on every failure path, so a rejected value is never kept.
                values.SetValue(key, DefaultValue(defaults, key));
            }
            return values;
        }

        /// <summary>
        /// ポリシーの既定値を取得します。(既定値の無いキーは空文字)
        /// </summary>
        private static string DefaultValue(Values defaults, string key)
        {
            return defaults.GetKeyName().Contains(key) ? defaults.GetValue(key) : "";
        }

        /// <summary>
        /// 値がポリシーの範囲(min, max)内か判定します。
        /// </summary>
        /// <returns>範囲内または範囲の無いキーはnull、それ以外はエラーメッセージ</returns>
        private static string CheckScope(string value, string key, Values scope)
        {
            // Keys without bounds accept any text, empty included. With a bound, the value must
            // parse as a number in invariant culture with NumberStyles.Float, so 1e2 counts as
            // 100. With min 1 and max 3600, 0 is too small, 3601 too large, and both bounds
            // themselves pass.
            List<string> scopeKeys = scope.GetKeyName();
            bool hasMin = scopeKeys.Contains(key + "/min");
            bool hasMax = scopeKeys.Contains(key + "/max");
            if (!hasMin && !hasMax)
            {
                return null;
            }
            double number;
            if (value.Length == 0)
            {
                return Resource.ParameterIsEmpty;
            }
            if (!double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
            {
                return Resource.ParameterIsInvaidFormat;
            }
            // The bounds are parsed with double.Parse, so a non-numeric min or max in the policy
            // throws out of Load instead of being reported here.
            if (hasMin && number < double.Parse(scope.GetValue(key + "/min"), CultureInfo.InvariantCulture))
            {
                return string.Format(Resource.ParameterIsSmall, scope.GetValue(key + "/min"));
            }
            if (hasMax && number > double.Parse(scope.GetValue(key + "/max"), CultureInfo.InvariantCulture))
            {
                return string.Format(Resource.ParameterIsLarge, scope.GetValue(key + "/max"));
            }
            return null;
        }

        /// <summary>
        /// list@N/NAME の一覧を読み込みます。
        /// </summary>
        private static List<string> ReadList(string path)
        {
            List<string> names = new List<string>();
            // Entries whose NAME is missing, unreadable or empty are dropped without a log line.
            foreach (string index in EnumXmlValue(path))
            {
                string name;
                if (GetXmlValue(path + "@" + index + "/NAME", out name) == (int)ClpXmlDefine.CLP_XMLERR_SUCCESS && name.Length != 0)
                {
                    names.Add(name);
                }
            }
            return names;
        }

        /// <summary>
        /// CLP XML関数の戻り値を判定し、失敗時はエラーをログに出力します。
        /// </summary>
        private static bool IsSuccess(int ret, string xmlType, string apiName)
        {
            // xmlType only labels the log line; EnumXmlValue passes the path in it.
            if (ret == (int)ClpXmlDefine.CLP_XMLERR_SUCCESS)
            {
                return true;
            }
            LogUtilCLP.Error(string.Format(Resource.ClpXmlFuncError, xmlType, apiName, ret));
            return false;
        }

        /// <summary>
        /// パスの値を取得します。
        /// </summary>
        /// <returns>CLP XMLの戻り値</returns>
        private static int GetXmlValue(string path, out string value)
        {
            // The first call passes no buffer and size 0 and expects CLP_XMLERR_NOTENOUGH_SIZE
            // with the needed size in size. Any other result, such as a missing path, is returned
            // at once with value still null.
            value = null;
            int size = 0;
            int ret = xmllib_get_value(path, (int)ClpDefDefine.CLP_CHAR, null, ref size);
            if (ret != (int)ClpXmlDefine.CLP_XMLERR_NOTENOUGH_SIZE)
            {
                return ret;
            }
            // The buffer is sized from the probe, and value is set only on success, so callers
            // check the return code before using it.
            StringBuilder buffer = new StringBuilder(size);
            ret = xmllib_get_value(path, (int)ClpDefDefine.CLP_CHAR, buffer, ref size);
            if (ret == (int)ClpXmlDefine.CLP_XMLERR_SUCCESS)
            {
                value = buffer.ToString();
            }
            return ret;
        }

        /// <summary>
        /// パスにある要素のname属性の一覧を取得します。
        /// </summary>
        private static List<string> EnumXmlValue(string path)
        {
            List<string> names = new List<string>();
            int size = 0;
            // Same size probe as GetXmlValue but with a raw unmanaged buffer. A size of 1 or less
            // counts as an empty list, and a missing path gives an empty list without logging; any
            // other code is logged as an error.
            int ret = xmllib_enum_value(path, IntPtr.Zero, ref size);
            if (ret != (int)ClpXmlDefine.CLP_XMLERR_NOTENOUGH_SIZE || size <= 1)
            {
                if (ret != (int)ClpXmlDefine.CLP_XMLERR_NOTENOUGH_SIZE && ret != (int)ClpXmlDefine.CLP_XMLERR_NOTEXIST_PATH)
                {
                    LogUtilCLP.Error(string.Format(Resource.ClpXmlFuncError, path, "xmllib_enum_value", ret));
                }
                return names;
            }
            IntPtr buffer = Marshal.AllocHGlobal(size);
            try
            {
                // The second call fills the buffer; on failure IsSuccess logs it and an empty list
                // is returned.
                ret = xmllib_enum_value(path, buffer, ref size);
                if (!IsSuccess(ret, path, "xmllib_enum_value"))
                {
                    return names;
                }
                // CLP_VALUE_LEN バイトごとに 1 つの名前
                for (int offset = 0; offset < size; offset += (int)ClpXmlDefine.CLP_VALUE_LEN)
                {
                    // Each slot is read as a zero-terminated ANSI string from its start, and
                    // unused slots read as empty and are skipped.
                    string name = Marshal.PtrToStringAnsi(buffer + offset);
                    if (name.Length != 0)
                    {
                        names.Add(name);
                    }
                }
            }
            finally
            {
                // Freeing in finally releases the unmanaged buffer on every path, including the
                // early return after a failed second call.
                Marshal.FreeHGlobal(buffer);
            }
            return names;
        }
        #endregion
    }
}
