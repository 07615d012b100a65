/*
 * Takes one argument (enable, disable or weight) and applies it to this host's node address on a
 * load balancer through the NodeAddress web-service proxy. Main copies the argument into argStr
 * and calls processArgs. processArgs runs readXml to fill the shared xmlValue dictionary from the
 * cluster configuration and policies, then checkSetting to check the argument against the enabled
 * functions and decrypt the password, then updateConnectionInfo to build the service URL and
 * credentials. Only after these does it dispatch to setNodeStatus, recoveryAction or
 * setTargetRatio, which all read xmlValue, node_list and states. Every outcome is exit code 0 or
 * 1, and failures print MSG_NG_MSG with a MSG_NUM_* step number.
 */
using System;
using System.Net;
using System.Management;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Runtime.InteropServices;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using NodeAddress;

namespace Caltetix
{
    /// <summary>
    /// Implements ICertificatePolicy so that processArgs can install this instance as the
    /// process-wide certificate policy; CheckValidationResult makes the accept decision.
    /// </summary>
    class BigipMain:ICertificatePolicy
    {
        // 引数の数
        const int LC_ARG_NUM   =  1;

        // 設定ファイル名
        const string XML_FILENAME         =  "bigip.xml";

        // 引数の定義
        const string HC_ARG_ENABLE         =  "enable";
        const string HC_ARG_DISABLE        =  "disable";
        const string WEI_ARG_STRING        =  "weight";
        /// <summary>
        /// Holds the command-line argument. Main fills only index 0, since LC_ARG_NUM is 1, and
        /// processArgs and checkSetting both compare that entry with "weight", "enable" and
        /// "disable".
        /// </summary>
        private static string[] argStr = {"", ""};

        // 文字列格納領域サイズ
        const int STRING_BUFFER_LENGTH =  128;

        // 引数の数とインデックス番号の定義
        const int ARG_NUM_SWITCH    =  0;
        const int ARG_NUM_NODE      =  1;

        // 連携対象のパフォーマンス情報の定義
        const int CURRENT_CONNECTIONS = 4;
        const int SESSION_COUNT = 0;

        const int INIT_NUMBER = 0;
        const int NOLENGTH = 0;
        const int SAME_NUMBER = 0;

        const string INIT_RETRY    = "3600";
        const string INIT_INTERVAL = "5000";


        /// <summary>
        /// Bit flags that readXml builds from two check switches. bigip/check gives FUNC_NODECTRL,
        /// which allows enable and disable; memory/perf/check gives FUNC_WEIGHT, which allows
        /// weight; "3" means both.
        /// </summary>
        private enum funcFlag{
            FUNC_NOTHING  = 0,
            FUNC_NODECTRL = 1,
            FUNC_WEIGHT   = 2,
            FUNC_BOTH     = FUNC_NODECTRL | FUNC_WEIGHT
        }

        /// <summary>
        /// Ports 80 and 8080 make updateConnectionInfo use http; any other port uses https.
        /// </summary>
        const string HTTP_PORT1 = "80";
        const string HTTP_PORT2 = "8080";

        // EXIT_NORMAL:正常終了
        // EXIT_ABNORMAL:異常終了
        public const int EXIT_NORMAL   = 0;
        public const int EXIT_ABNORMAL = 1;

        // for clplog command
        const int MSG_NUM_ARG     =  1;
        /// <summary>
        /// Step numbers printed through MSG_NG_MSG so the output shows which stage failed; 99 marks
        /// an exception caught in Main.
        /// </summary>
        const int MSG_NUM_XML     =  2;
        const int MSG_NUM_SET     =  3;
        const int MSG_NUM_INF     =  4;
        const int MSG_NUM_ADD     =  5;
        const int MSG_NUM_RAT     =  6;
        const int MSG_NUM_ENABLE  =  7;
        const int MSG_NUM_DISABLE =  8;
        const int MSG_NUM_ACTION  =  9;
        const int MSG_NUM_EX      =  99;

        // ==========================
        // for parser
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

        /// <summary>
        /// The xmllib calls follow a two-call pattern. The first call passes a null buffer and size
        /// 0 and expects CLP_XMLERR_NOTENOUGH_SIZE with the needed size in psize; the second call
        /// passes a buffer of that size.
        /// </summary>
        [DllImport("clpxml.dll")]
        private static extern int xmllib_get_value(string path, int type, System.Text.StringBuilder value, ref int psize);

        /// <summary>
        /// Writes the entries under a path into a caller-allocated buffer as NUL-separated ASCII
        /// strings; readXml and getNodeValue split the result on "\0".
        /// </summary>
        [DllImport("clpxml.dll")]
        private static extern int xmllib_enum_value(string path, IntPtr value, ref  int  psize);

        private const int CLP_XMLCOF_TYPE_NORELOAD = 0x00000000;
        /// <summary>
        /// getNodeValue divides the size returned for the node list by this value to get the
        /// expected entry count, e.g. 768 / 256 = 3.
        /// </summary>
        private const int CLP_VALUE_LEN            = 256;

        /// <summary>
        /// These paths are also the keys under which xmlValue holds each value. Paths with "@{0}"
        /// are formatted with savJrawName inside getNodeValue but stored under the unformatted
        /// pattern.
        /// </summary>
        const string CONFIG_HOSTNAME           = "/root/jra/lb/bigip/mgmtip";
        const string CONFIG_PORT               = "/root/jra/lb/bigip/port";
        const string CONFIG_USERNAME           = "/root/jra/lb/bigip/user";
        const string CONFIG_PASSWORD           = "/root/jra/lb/bigip/passwd";
        const string CONFIG_NODEADDRESS        = "/root/jra/lb/bigip/nodeipaddr/list";
        const string CONFIG_NODEADDR_SERVERNAME= "/root/jra/lb/bigip/nodeipaddr/list@{0}/servername";
        const string CONFIG_NODEADDR_IP        = "/root/jra/lb/bigip/nodeipaddr/list@{0}/ip";
        const string CONFIG_ACTION_PATH        = "/root/monitor/jraw@{0}/parameters/lb/bigip/cmdpath";
        /// <summary>
        /// This value is not read from XML: readXml fills this key from the executable path of the
        /// clpjra service.
        /// </summary>
        const string CONFIG_WEIGHT_PATH        = "/root/jra/lb/bigip/weight/path";
        const string CONFIG_SESSION_TIMERETRY  = "/root/monitor/jraw@{0}/parameters/lb/bigip/timeout";
        const string CONFIG_SESSION_TIMEINTERVAL = "/root/lb/manage/separate/sessioninterval";
        const string CONFIG_FUNC_SWITCH1       = "/root/monitor/jraw@{0}/parameters/lb/bigip/check";
        const string CONFIG_FUNC_SWITCH2       = "/root/monitor/jraw@{0}/parameters/lb/memory/perf/check";
        /// <summary>
        /// A key that no read fills directly: it holds the combined funcFlag value "0" to "3",
        /// which readXml derives from FUNC_SWITCH1 and FUNC_SWITCH2 before removing those two keys.
        /// </summary>
        const string CONFIG_FUNC_SWITCH        = "/root/monitor/jraw/parameters/lb/switch";
        const string CONFIG_MON_JRAW           = "/root/monitor/jraw";
        const string CLP_TYPE_JRA              = "jra";
        const string CLP_TYPE_MON_JRAW         = "jraw";
        const string CLP_LBADMIN_BAT = "clpjra_lbadmin.bat";
        const string CLP_JRA_SVC     = "clpjrasvc.exe";
        const string CLP_SVC_NAME    = "clpjra";

        /// <summary>
        /// setTargetRatio looks for an output line containing this prefix and takes the text
        /// between the quotes as the load percentage.
        /// </summary>
        const string MESSAGE_WEIGHT_BEF = "The percent of the load is \"";
        const string MESSAGE_WEIGHT_AFT = "\"";
        const int WEIGHT_RATE = 1;
        /// <summary>
        /// Ratio sent for zero load; setTargetRatio sends INIT_RATIO minus the integer load.
        /// </summary>
        const int INIT_RATIO = 100;

        // CLP_XMLERR_SUCCESS:成功
        // CLP_XMLERR_NOT_INIT:初期化されていない
        // CLP_XMLERR_NOT_LOAD:ロードされていない
        // CLP_XMLERR_NOTENOUGH_SIZE:十分なサイズがない
        // CLP_XMLERR_NOTEXIST_PATH:指定したパスがない
        // CLP_XMLERR_NOTEXIST_VALUE:タグが存在しない
        // CLP_XMLERR_INVALID_PATH:不正なパス
        // CLP_XMLERR_INVALID_XML:不正なXML
        private const int CLP_XMLERR_SUCCESS           = 0;    //成功
        private const int CLP_XMLERR_NOT_INIT          = 1;    //初期化されていない
        private const int CLP_XMLERR_NOT_LOAD          = 2;    //ロードされていない
        private const int CLP_XMLERR_NOTENOUGH_SIZE    = 3;    //十分なサイズがない
        private const int CLP_XMLERR_NOTEXIST_PATH     = 4;    //指定したパスがない
        private const int CLP_XMLERR_NOTEXIST_VALUE    = 5;    //タグが存在しない
        private const int CLP_XMLERR_INVALID_PATH      = 6;    //不正なパス
        private const int CLP_XMLERR_INVALID_XML       = 7;    //不正なXML

        // clpjra_mainでinitを実施しているかどうか。
        private const int CLP_XML_INIT                 = 0x00000001;
        /// <summary>
        /// Bits kept in xmlStatus that mark which xmllib steps succeeded, so xml_term undoes only
        /// those.
        /// </summary>
        private const int CLP_XML_LOAD_CONFIG          = 0x00000002;

        const string MSG_NG_MSG                        =  "Error: Failed to operate clpjra_bigip.[{0}]";

        private int   xmlStatus = 0;

        // ==========================

        // jra.polから取得した値を格納するStringDictionaryオブジェクト
        private StringDictionary xmlValue = new StringDictionary();

        // webサービス 認証情報
        NetworkCredential creds = new NetworkCredential();

        // ノード(サーバ)のIPアドレス
        string sNodeAddress = "";

        // webサービスのドメイン名とパス
        NodeAddress.LocalLBNodeAddress NodeAddress = new NodeAddress.LocalLBNodeAddress();

        /// <summary>
        /// A single-element list passed to every NodeAddress call; processArgs places this host's
        /// node address from xmlValue at index 0 before any call.
        /// </summary>
        string[] node_list = {""};
        // ノードのステータス　0:disable/1:enable
        CommonEnabledState[] states = { CommonEnabledState.STATE_ENABLED };

        // divisionの引数で渡されたsession情報をサーバから取得するか確認するためのフラグ
        bool sessionStatus = true;

        /// <summary>
        /// Name of the jraw monitor instance put into "/root/monitor/jraw@{0}" paths; readXml sets
        /// it while scanning the instances and leaves it on the first one.
        /// </summary>
        string savJrawName = "";

        public BigipMain(){}

        ~BigipMain(){}

        [STAThread]
        public static int Main(string[] args)
        {
            BigipMain Bigip = new BigipMain();

            try{
                // Exactly one argument is accepted; any other count prints step 1 and exits with
                // 1.
                if (args.Length != LC_ARG_NUM){
                    Console.WriteLine(MSG_NG_MSG, MSG_NUM_ARG);
                    return EXIT_ABNORMAL;
                }
                for (int count = 0; count < LC_ARG_NUM; ++count)
                {
                    argStr[count] = string.Copy(args[count]);
                }

                return Bigip.processArgs();
            }
            catch (Exception){
                // Every exception from processing ends here with step 99, for example from
                // int.Parse or Enum.Parse on a bad value or from a failed web-service call.
                Console.WriteLine(MSG_NG_MSG, MSG_NUM_EX);
                return EXIT_ABNORMAL;
            }
        }

        /// <summary>
        /// Runs the steps in a fixed order, and the first step that returns EXIT_ABNORMAL stops the
        /// run. checkSetting must come before updateConnectionInfo, because it replaces the stored
        /// password with the decrypted one that updateConnectionInfo copies into creds.
        /// </summary>
        private int processArgs()
        {
            // Certificateのチェックを行っているコールバックメソッド。
            // System.Netにあらかじめ実装されているが、trueを返すための実装が含まれている。
            ServicePointManager.CertificatePolicy = this;

            // creds is a reference object, so the UserName and Password that updateConnectionInfo
            // sets later still reach the proxy.
            this.NodeAddress.Credentials = creds;

            int retcode = EXIT_NORMAL;

            retcode = readXml();
            if (retcode == EXIT_ABNORMAL){
                Console.WriteLine(MSG_NG_MSG, MSG_NUM_XML);
                return retcode;
            }

            retcode = checkSetting();
            if (retcode == EXIT_ABNORMAL)
            {
                // checkSetting also fails when no function is enabled. The switch is parsed again
                // here so that case exits with 1 silently. A function disabled for this argument,
                // a missing setting or a failed decryption prints step 3 instead.
                funcFlag func = (funcFlag)Enum.Parse(typeof(funcFlag), xmlValue[CONFIG_FUNC_SWITCH]);

                if ((func & funcFlag.FUNC_BOTH) != 0)
                {
                    Console.WriteLine(MSG_NG_MSG, MSG_NUM_SET);
                }

                return retcode;
            }

            retcode = updateConnectionInfo();
            if (retcode == EXIT_ABNORMAL)
            {
                Console.WriteLine(MSG_NG_MSG, MSG_NUM_INF);
                return retcode;
            }

            // getNodeValue stores an empty string when no list entry's servername matches this
            // host, and that case fails here with step 5.
            sNodeAddress = xmlValue[CONFIG_NODEADDRESS];
            if (sNodeAddress.Length == 0){
                Console.WriteLine(MSG_NG_MSG, MSG_NUM_ADD);
                return EXIT_ABNORMAL;
            }
            node_list[0] = string.Copy(sNodeAddress);

            // weight returns at once; enable and disable fall through to the shared return.
            if (argStr[ARG_NUM_SWITCH].CompareTo(WEI_ARG_STRING) == SAME_NUMBER)
            {
                retcode = setTargetRatio();
                if (retcode == EXIT_ABNORMAL){
                    Console.WriteLine(MSG_NG_MSG, MSG_NUM_RAT);
                }

                return retcode;
            }
            else if (argStr[ARG_NUM_SWITCH].CompareTo(HC_ARG_ENABLE) == SAME_NUMBER){
                // states[0] selects the state that setNodeStatus sends for the node.
                states[0] = CommonEnabledState.STATE_ENABLED;
                retcode = setNodeStatus();
                if (retcode == EXIT_ABNORMAL){
                    Console.WriteLine(MSG_NG_MSG, MSG_NUM_ENABLE);
                }
            }
            else if (argStr[ARG_NUM_SWITCH].CompareTo(HC_ARG_DISABLE) == SAME_NUMBER)
            {
                //nodeDisable 
                states[0] = CommonEnabledState.STATE_DISABLED;
                // The recovery command runs only after the node was disabled successfully, and
                // only when cmdpath is set; for that case checkSetting has already required a
                // timeout value.
                retcode = setNodeStatus();
                if (retcode == EXIT_ABNORMAL){
                    Console.WriteLine(MSG_NG_MSG, MSG_NUM_DISABLE);
                }
                else if (xmlValue[CONFIG_ACTION_PATH].Length > 0)
                {
                    retcode = recoveryAction();
                    if (retcode == EXIT_ABNORMAL){
                        Console.WriteLine(MSG_NG_MSG, MSG_NUM_ACTION);
                    }
                }
            }
            else
            {
                Console.WriteLine(MSG_NG_MSG, MSG_NUM_ARG);
                retcode = EXIT_ABNORMAL;
            }

            return retcode;
        }

        /// <summary>
        /// Requires the four connection values to be non-empty; by this point checkSetting has
        /// already decrypted the password.
        /// </summary>
        private int updateConnectionInfo()
        {
            if (xmlValue[CONFIG_PORT].Length == 0 ||
                xmlValue[CONFIG_HOSTNAME].Length == 0 ||
                xmlValue[CONFIG_USERNAME].Length == 0 ||
                xmlValue[CONFIG_PASSWORD].Length == 0)
            {
                Console.WriteLine("Some of the set values for BIGIP LTM are empty.");
                return EXIT_ABNORMAL;
            }

            string bigipUrlProtcol = "https";                        // デフォルトはhttps
            if (xmlValue[CONFIG_PORT].Equals(HTTP_PORT1) || xmlValue[CONFIG_PORT].Equals(HTTP_PORT2))
            {
                //ポートの指定値が80/8080ならhttp
                bigipUrlProtcol = "http";    
            }
            NodeAddress.Url = bigipUrlProtcol + "://" + xmlValue[CONFIG_HOSTNAME] + ":" + xmlValue[CONFIG_PORT] + "/iControl/iControlPortal.cgi";

            creds.UserName = xmlValue[CONFIG_USERNAME];
            creds.Password = xmlValue[CONFIG_PASSWORD];
            NodeAddress.PreAuthenticate = true;

            return EXIT_NORMAL;
        }

        /// <summary>
        /// Fills xmlValue so that every key later steps index is present. getNodeValue adds its key
        /// on every return path, and this method adds the weight-path and combined-switch keys.
        /// StringDictionary.Add throws on an existing key, so each key is read once, and the jraw
        /// loop removes the perf-check key before reading it again.
        /// </summary>
        private unsafe int readXml()
        {
            int retval      = 0;
            int size        = 0;

            try{
                string strWin32Service = "Win32_Service.Name='clpjra'";

                // The weight command path comes from the PathName of the clpjra Windows service
                // read through WMI. For example, "\"C:\dir\clpjrasvc.exe\"" becomes
                // C:\dir\clpjra_lbadmin.bat after the replace and quote trimming. An empty path,
                // or one without clpjrasvc.exe, stores "", and checkSetting then rejects weight.
                ManagementObject win32Service = new ManagementObject(strWin32Service);
                //ポリシー名でWMIのServiceをWin32_Service.Name=''で抽出する。
                //Win32_Serviceのプロパティ一覧取得
                string pathName = win32Service.GetPropertyValue("PathName").ToString();
                if (pathName.Length == 0) {
                    xmlValue.Add(CONFIG_WEIGHT_PATH, "");
                }
                else {
                    if (pathName.IndexOf(CLP_JRA_SVC) >= 0) {
                        string settingPath = pathName.Replace(CLP_JRA_SVC, CLP_LBADMIN_BAT);
                        if (settingPath.StartsWith("\"")) {
                            settingPath = settingPath.Remove(0, 1);
                        }
                        if (settingPath.EndsWith("\"")) {
                            settingPath = settingPath.Remove(settingPath.Length - 1, 1);
                        }
                        xmlValue.Add(CONFIG_WEIGHT_PATH, settingPath);
                    }
                    else {
                        xmlValue.Add(CONFIG_WEIGHT_PATH, "");
                    }
                }
                

                //XMLライブラリ初期化
                retval = xmllib_init(CLP_TYPE_JRA);
                if (retval != CLP_XMLERR_SUCCESS){
                    Console.WriteLine("Init xml failed.[{0}]", retval);
                    return EXIT_ABNORMAL;
                }
                // The flag is set only after success, so xml_term cleans up only what was actually
                // opened.
                xmlStatus |= CLP_XML_INIT;

                retval = xmllib_load_config(CLP_XMLCOF_TYPE_NORELOAD);
                if (retval != CLP_XMLERR_SUCCESS){
                    Console.WriteLine("Load clp.conf failed.[{0}]", retval);
                    xml_term();
                    return EXIT_ABNORMAL;
                }
                xmlStatus |= CLP_XML_LOAD_CONFIG;

                // The jra.pol values, meaning the connection settings and node list, are read
                // while this policy is loaded; it is unloaded before jraw.pol is loaded.
                retval = xmllib_load_policy(CLP_TYPE_JRA);
                if (retval != CLP_XMLERR_SUCCESS){
                    Console.WriteLine("Load jra.pol failed.[{0}]", retval);
                    xml_term();
                    return EXIT_ABNORMAL;
                }

                //必要なパラメータを取得

                getNodeValue(CONFIG_HOSTNAME);        //ホスト名・IPアドレス
                getNodeValue(CONFIG_PORT);     //ポート番号
                getNodeValue(CONFIG_USERNAME);          //ユーザ名
                getNodeValue(CONFIG_PASSWORD);          //パスワード
                getNodeValue(CONFIG_NODEADDRESS);        //ノードのアドレス

                retval = xmllib_unload_policy(CLP_TYPE_JRA);
                if (retval != CLP_XMLERR_SUCCESS)
                {
                    Console.WriteLine("Unload jra.pol failed.[{0}]", retval);
                    xml_term();
                    return EXIT_ABNORMAL;
                }

                retval = xmllib_load_policy(CLP_TYPE_MON_JRAW);
                if (retval != CLP_XMLERR_SUCCESS)
                {
                    Console.WriteLine("Load jraw.pol failed.[{0}]", retval);
                    xml_term();
                    return EXIT_ABNORMAL;
                }
                retval = xmllib_enum_value(CONFIG_MON_JRAW, (IntPtr)0, ref size);
                // A NOTENOUGH_SIZE result with a size other than 1 means instances exist. A size
                // of 1 is treated as no jraw instances and fails without a message.
                if (retval != CLP_XMLERR_NOTENOUGH_SIZE || size == 1){
                    //サイズがクリティカルエラーの場合
                    if (retval != CLP_XMLERR_NOTENOUGH_SIZE)
                    {
                        Console.WriteLine( "Get value failed.[{0}],[{1}]", CONFIG_MON_JRAW, retval );
                    }
                    xml_term();
                    return EXIT_ABNORMAL;
                }

                // The zeroed managed buffer is copied into the unmanaged block, so any bytes the
                // library does not write stay NUL and drop out in the split.
                byte[] buffer = new byte[size];
                IntPtr bufP = new IntPtr(size);
                bufP = Marshal.AllocHGlobal(size);
                Marshal.Copy(buffer, 0, bufP, size);
                retval = xmllib_enum_value(CONFIG_MON_JRAW, bufP, ref size);
                if (retval == CLP_XMLERR_SUCCESS){
                    Marshal.Copy(bufP, buffer, 0, size);
                    string value = Encoding.GetEncoding("ASCII").GetString(buffer);
                    string[] separator = { "\0" };

                    string[] jraw = value.Split(separator, StringSplitOptions.RemoveEmptyEntries);

                    // Scans the jraw instances for the first one whose memory/perf/check is "1".
                    // With instances A, B and C where only B has "1", the loop stops at B with "1"
                    // stored. The key is removed between tries except after the last instance, so
                    // exactly one value remains.
                    if (jraw.Length > 0) {
                        for (int i = 0; i < jraw.Length; i++) {
                            savJrawName = jraw[i];
                            getNodeValue(CONFIG_FUNC_SWITCH2);
                            if (xmlValue[CONFIG_FUNC_SWITCH2] == "1") {
                                break;
                            }
                            else {
                                if (i < (jraw.Length - 1)) {
                                    xmlValue.Remove(CONFIG_FUNC_SWITCH2);
                                }
                            }
                        }
                        // Every later "@{0}" read (cmdpath, timeout, bigip/check) uses the first
                        // instance, whichever instance enabled the perf check.
                        savJrawName = jraw[0];
                    }
                    else {
                        // No instances, or a failed enumeration, counts as weight disabled.
                        xmlValue.Add(CONFIG_FUNC_SWITCH2, "0");
                    }
                }
                else {
                    xmlValue.Add(CONFIG_FUNC_SWITCH2, "0");
                }
                Marshal.FreeHGlobal(bufP);
                // cmdpath must be read before timeout, because getNodeValue picks the timeout
                // default from the cmdpath value already stored.
                getNodeValue(CONFIG_ACTION_PATH);
                getNodeValue(CONFIG_SESSION_TIMERETRY);
                getNodeValue(CONFIG_SESSION_TIMEINTERVAL);
                getNodeValue(CONFIG_FUNC_SWITCH1);

                // For example, bigip/check "1" with perf check "0" gives "1" (FUNC_NODECTRL), and
                // both "1" give "3"; any value other than "1" in either switch counts as off.
                if (xmlValue[CONFIG_FUNC_SWITCH1] == "1" && xmlValue[CONFIG_FUNC_SWITCH2] == "1") {
                    xmlValue.Add(CONFIG_FUNC_SWITCH, "3");
                }
                else if (xmlValue[CONFIG_FUNC_SWITCH1] == "1") {
                    xmlValue.Add(CONFIG_FUNC_SWITCH, "1");
                }
                else if (xmlValue[CONFIG_FUNC_SWITCH2] == "1") {
                    xmlValue.Add(CONFIG_FUNC_SWITCH, "2");
                }
                else {
                    xmlValue.Add(CONFIG_FUNC_SWITCH, "0");
                }
                // Only the combined key is kept; later steps read the switches through
                // CONFIG_FUNC_SWITCH alone.
                xmlValue.Remove(CONFIG_FUNC_SWITCH1);
                xmlValue.Remove(CONFIG_FUNC_SWITCH2);

                xmllib_unload_policy(CLP_TYPE_MON_JRAW);

                //終了処理
                xml_term();
            }
            catch (Exception exc){
                Console.WriteLine("[{0}] throws the Exception:[{1}].", exc.Source, exc.Message);
                return EXIT_ABNORMAL;
            }
            return EXIT_NORMAL;
        }

        /// <summary>
        /// Reads one value for xmlpath and, on every return path, adds exactly one xmlValue entry
        /// under xmlpath, storing "" on failure so callers can read .Length without null checks.
        /// Calling it twice for the same key without removing the key first makes
        /// StringDictionary.Add throw. It has three branches: the node list, jraw paths formatted
        /// with savJrawName, and plain paths.
        /// </summary>
        private unsafe int getNodeValue(string xmlpath)
        {
            int retval = 0;
            int size = 0;
            int length = 0;

            StringBuilder wkValue;
            // For the node address, it finds the list entry whose servername equals
            // Dns.GetHostName() and stores that entry's ip; the string comparison is
            // case-sensitive.
            if (xmlpath == CONFIG_NODEADDRESS) {
                //ノードのアドレス
                //自ホストのホスト名を取得
                string hostName = Dns.GetHostName();
                if (hostName.Length == 0) {
                    xmlValue.Add(xmlpath, "");
                    return EXIT_ABNORMAL;
                }
                //ノードのアドレスリストの数を取得
                retval = xmllib_enum_value(xmlpath, (IntPtr)0, ref size);
                if (retval != CLP_XMLERR_NOTENOUGH_SIZE || size == 1){
                    //サイズがクリティカルエラーの場合
                    if (retval != CLP_XMLERR_NOTENOUGH_SIZE)
                    {
                        Console.WriteLine( "Get value failed.[{0}],[{1}]", xmlpath, retval );
                    }

                    xmlValue.Add(xmlpath, "");
                    return EXIT_ABNORMAL;
                }
                // For example, a size of 768 means three entries are expected.
                length = size / CLP_VALUE_LEN;
                byte[] buffer = new byte[size];
                IntPtr bufP = new IntPtr(size);
                bufP = Marshal.AllocHGlobal(size);
                Marshal.Copy(buffer, 0, bufP, size);
                //ノードのアドレスリストの値を取得
                retval = xmllib_enum_value(xmlpath, bufP, ref size);
                if (retval != CLP_XMLERR_SUCCESS) {
                    Console.WriteLine("Get value failed.[{0}],[{1}]", xmlpath, retval);
                    Marshal.FreeHGlobal(bufP);
                    xmlValue.Add(xmlpath, "");
                    return EXIT_ABNORMAL;
                }
                Marshal.Copy(bufP, buffer, 0, size);
                Marshal.FreeHGlobal(bufP);
                //返却された文字列を分割して@nの配列にする
                string value = Encoding.GetEncoding("ASCII").GetString(buffer);
                string[] separator = { "\0" };
                string[] nodelist = value.Split(separator, StringSplitOptions.RemoveEmptyEntries);

                // When the split count differs from the size-based count, for example because an
                // entry was empty, the whole lookup stores "" and fails.
                if (length != nodelist.Length) {
                    xmlValue.Add(xmlpath, "");
                    return EXIT_ABNORMAL;
                }

                //取得した@1～@nの、自ホストと合致するサーバ名を見つける
                string serverPath = "";
                string ipPath = "";

                // Entries whose servername or ip cannot be read are skipped; the first matching
                // entry with a readable ip wins and ends the loop.
                for (int i = 0; i < length; ++i) {
                    serverPath = String.Format(CONFIG_NODEADDR_SERVERNAME, nodelist[i]);
                    size = 0;
                    retval = xmllib_get_value(serverPath, 0, null, ref size);
                    if (retval == CLP_XMLERR_NOTENOUGH_SIZE && size != 1) {
                        wkValue = new StringBuilder(size);
                        retval = xmllib_get_value(serverPath, 0, wkValue, ref size);
                        if (retval == CLP_XMLERR_SUCCESS) {
                            if (hostName.CompareTo(wkValue.ToString()) == SAME_NUMBER) {
                                //自ホストのホスト名と合致
                                ipPath = String.Format(CONFIG_NODEADDR_IP, nodelist[i]);
                                size = 0;
                                retval = xmllib_get_value(ipPath, 0, null, ref size);
                                if (retval != CLP_XMLERR_NOTENOUGH_SIZE || size == 1) {
                                    continue;
                                }
                                wkValue = null;
                                wkValue = new StringBuilder(size);
                                retval = xmllib_get_value(ipPath, 0, wkValue, ref size);
                                if (retval != CLP_XMLERR_SUCCESS) {
                                    wkValue = null;
                                    continue;
                                }
                                else {
                                    xmlValue.Add(xmlpath, wkValue.ToString());
                                    wkValue = null;
                                    break;
                                }
                            }
                            else {
                                wkValue = null;
                                size = 0;
                            }
                        }
                    }
                }

                // retval reflects the last call attempted, so a message is printed only when that
                // call failed, not when names simply did not match.
                if (!xmlValue.ContainsKey(xmlpath)) {
                    //ノードのアドレスが自ホストのIPアドレスと合致しなかった
                    if (retval != CLP_XMLERR_SUCCESS) {
                        Console.WriteLine("Get value failed.[{0}],[{1}]", xmlpath, retval);
                    }
                    xmlValue.Add(xmlpath, "");
                }
                
            } else if (xmlpath.StartsWith("/root/monitor/jraw@")) {
                // The key stored is still the unformatted pattern, so later lookups use the
                // constant and not tmpPath.
                string tmpPath = String.Format(xmlpath, savJrawName);
                retval = xmllib_get_value(tmpPath, 0, null, ref size);
                if (retval != CLP_XMLERR_NOTENOUGH_SIZE || size == 1) {
                    //リトライ回数・リトライ間隔が存在しない場合
                    if (retval != CLP_XMLERR_NOTENOUGH_SIZE) {
                        Console.WriteLine("Get value failed.[{0}],[{1}]", tmpPath, retval);
                    }
                    // A missing timeout is not an error: it defaults to INIT_RETRY polls only when
                    // cmdpath is set, and otherwise stays "". A missing cmdpath or check switch
                    // stores "", and readXml ignores the return value, so "" means not configured.
                    if (xmlpath == CONFIG_SESSION_TIMERETRY) {
                        if (xmlValue[CONFIG_ACTION_PATH].Length > 0) {
                            //pathから戻すコマンドが設定されている時のみ代入
                            xmlValue.Add(xmlpath, INIT_RETRY);
                        }
                        else {
                            xmlValue.Add(xmlpath, "");
                        }
                    }
                    else {
                        xmlValue.Add(xmlpath, "");
                        return EXIT_ABNORMAL;
                    }
                    return EXIT_NORMAL;
                }

                wkValue = new StringBuilder(size);
                retval = xmllib_get_value(tmpPath, 0, wkValue, ref size);
                if (retval != CLP_XMLERR_SUCCESS) {
                    Console.WriteLine("Get value failed.[{0}],[{1}]", tmpPath, retval);
                    xmlValue.Add(xmlpath, "");
                    return EXIT_ABNORMAL;
                }
                else {
                    xmlValue.Add(xmlpath, wkValue.ToString());
                }
            } else {
                retval = xmllib_get_value(xmlpath, CLP_XMLCOF_TYPE_NORELOAD, null, ref size);
                if (retval != CLP_XMLERR_NOTENOUGH_SIZE || size == 1) {
                    // A missing sessioninterval defaults to INIT_INTERVAL, which recoveryAction
                    // uses as milliseconds for Thread.Sleep.
                    if (xmlpath == CONFIG_SESSION_TIMEINTERVAL) {
                        xmlValue.Add(xmlpath, INIT_INTERVAL);
                        return EXIT_NORMAL;
                    }
                    else {
                        if (retval != CLP_XMLERR_NOTENOUGH_SIZE) {
                            Console.WriteLine("Get value failed.[{0}],[{1}]", xmlpath, retval);
                        }
                        xmlValue.Add(xmlpath, "");
                        return EXIT_ABNORMAL;
                    }
                }

                wkValue = new StringBuilder(size);
                retval = xmllib_get_value(xmlpath, CLP_XMLCOF_TYPE_NORELOAD, wkValue, ref size);
                if (retval != CLP_XMLERR_SUCCESS) {
                    Console.WriteLine("Get value failed.[{0}],[{1}]", xmlpath, retval);
                    xmlValue.Add(xmlpath, "");
                    return EXIT_ABNORMAL;
                }
                else {
                    xmlValue.Add(xmlpath, wkValue.ToString());

                }
            }
            return EXIT_NORMAL;
        }

        /// <summary>
        /// Undoes only the steps flagged in xmlStatus, config first and then the library, and
        /// clears each bit, so a repeated call does nothing. Failures are printed, but it always
        /// returns EXIT_NORMAL.
        /// </summary>
        private int xml_term()
        {
            int retval = 0;

            if ((CLP_XML_LOAD_CONFIG & xmlStatus) == CLP_XML_LOAD_CONFIG){
                retval = xmllib_unload_config();
                if (retval != CLP_XMLERR_SUCCESS){
                    Console.WriteLine("Unload clp.conf failed.[{0}]", retval);
                }
                xmlStatus &= ~CLP_XML_LOAD_CONFIG;
            }

            if ((CLP_XML_INIT & xmlStatus) == CLP_XML_INIT){
                retval = xmllib_term();
                if (retval != CLP_XMLERR_SUCCESS){
                    Console.WriteLine("Terminate xml failed.[{0}]", retval);
                }
                xmlStatus &= ~CLP_XML_INIT;
            }

            return EXIT_NORMAL;
        }

        // ==========================
        // for CLP_Lib_ArmmciLib
        [DllImport("clpmci.dll")]
        private static extern bool ArmmciUnpackPwd(
                                        string lpPackedPassword,
                                        int    dwBufferSize,
                                        StringBuilder lpBuffer
                                        );

        /// <summary>
        /// Checks that the argument's function is enabled in the combined switch and that its
        /// prerequisites exist, then replaces the packed password in xmlValue with the unpacked
        /// one. Every failure returns EXIT_ABNORMAL, and processArgs decides whether to print step
        /// 3.
        /// </summary>
        private int checkSetting()
        {
            if(xmlValue[CONFIG_FUNC_SWITCH].Length == 0)
            {
                return EXIT_ABNORMAL;
            }

            // For example, "2" parses to FUNC_WEIGHT. "0" is rejected below, and so is any value
            // with bits outside FUNC_BOTH, such as "4".
            funcFlag func = (funcFlag)Enum.Parse(typeof(funcFlag), xmlValue[CONFIG_FUNC_SWITCH]);

            // どちらの機能も有効になっていない場合は処理を行わない
            if((func & funcFlag.FUNC_BOTH) == 0 ||
                (func & ~funcFlag.FUNC_BOTH) != 0)
            {
                return EXIT_ABNORMAL;
            }

            if(argStr[ARG_NUM_SWITCH].CompareTo(WEI_ARG_STRING) == SAME_NUMBER)
            {
                if((func & funcFlag.FUNC_WEIGHT) != funcFlag.FUNC_WEIGHT)
                {
                    return EXIT_ABNORMAL;
                }

                if (xmlValue[CONFIG_WEIGHT_PATH].Length == 0) {
                    return EXIT_ABNORMAL;
                }
            }
            else if(argStr[ARG_NUM_SWITCH].CompareTo(HC_ARG_ENABLE) == SAME_NUMBER)
            {
                if((func & funcFlag.FUNC_NODECTRL) != funcFlag.FUNC_NODECTRL)
                {
                    return EXIT_ABNORMAL;
                }

                sessionStatus = true;
            }
            else if(argStr[ARG_NUM_SWITCH].CompareTo(HC_ARG_DISABLE) == SAME_NUMBER)
            {
                if((func & funcFlag.FUNC_NODECTRL) != funcFlag.FUNC_NODECTRL)
                {
                    return EXIT_ABNORMAL;
                }

                // When a recovery command is set, recoveryAction parses the timeout as its retry
                // count, so an empty value is rejected here.
                if (xmlValue[CONFIG_ACTION_PATH].Length > 0 && xmlValue[CONFIG_SESSION_TIMERETRY].Length == 0)
                {
                    return EXIT_ABNORMAL;
                }

                sessionStatus = false;
            }
            else
            {
                return EXIT_ABNORMAL;
            }

            // パスワードを復号化
            StringBuilder str = new StringBuilder(STRING_BUFFER_LENGTH);
            // The unpacked password is written into a buffer of STRING_BUFFER_LENGTH characters.
            if (!ArmmciUnpackPwd(xmlValue[CONFIG_PASSWORD], STRING_BUFFER_LENGTH, str))
            {
                Console.WriteLine("Decryption failed.");
                return EXIT_ABNORMAL;
            }

            // 復号化したパスワードを指定
            xmlValue.Remove(CONFIG_PASSWORD);
            xmlValue.Add(CONFIG_PASSWORD, str.ToString());

            return EXIT_NORMAL;
        }

        /// <summary>
        /// Sends the one-element node_list together with the one-element states that processArgs
        /// just set, so enable and disable share this call; a fault from the web service reaches
        /// Main as an exception.
        /// </summary>
        private int setNodeStatus()
        {
            if (node_list.Length == 0 || states.Length == 0) {
                return EXIT_ABNORMAL;
            }

            NodeAddress.set_session_enabled_state(node_list, states);

            //nodeをenableした場合、リカバリアクションは行わない
            return (EXIT_NORMAL);
        }

        /// <summary>
        /// Polls the node statistics until the value at index CURRENT_CONNECTIONS reaches zero, up
        /// to timeout polls about sessioninterval ms apart. It then runs cmdpath through the
        /// command interpreter and waits for it to finish. If every poll still sees connections,
        /// the command does not run and the result is EXIT_ABNORMAL.
        /// </summary>
        private int recoveryAction()
        {
            // 接続数を取得する
            NodeAddress.CommonStatistic[] stats;
            LocalLBNodeAddressNodeAddressStatistics session_stats;

            int retry = int.Parse(xmlValue[CONFIG_SESSION_TIMERETRY]);
            int interval = int.Parse(xmlValue[CONFIG_SESSION_TIMEINTERVAL]);
            int sleepTime = 0;

            int count = 0;

            for (count = 0; count < retry; ++count)
            {
                DateTime keisokuStart = DateTime.Now;

                session_stats = NodeAddress.get_statistics(node_list);
                stats = session_stats.statistics[0].statistics;

                if (build64(stats[CURRENT_CONNECTIONS].value) == 0)
                {
                    break;
                }

                DateTime keisokuEnd = DateTime.Now;
                TimeSpan keisoku = keisokuEnd - keisokuStart;
                sleepTime = (int)keisoku.TotalMilliseconds;

                // Sleeps only the rest of the interval: with interval 5000 and a 1200 ms call, it
                // sleeps 3800 ms. A call longer than the interval, or a clock step that makes the
                // elapsed time negative, skips the sleep.
                if (sleepTime <= interval && sleepTime >= 0)
                {
                    Thread.Sleep(interval - sleepTime);
                }
            }

            // With retry 0 the loop never runs and the command starts at once; otherwise count ==
            // retry means no poll saw zero.
            if (retry > 0 && count == retry)
            {
                return EXIT_ABNORMAL;
            }

            ProcessStartInfo psInfo = new ProcessStartInfo();

            // 環境変数の取得
            psInfo.FileName = Environment.GetEnvironmentVariable("ComSpec");

            // サブプロセスに対する入出力の設定
            psInfo.RedirectStandardInput = false;
            psInfo.RedirectStandardOutput = false;

            // コマンドプロンプトに対するフラグ設定
            psInfo.UseShellExecute = true;
            psInfo.CreateNoWindow = true;

            // コマンド引数設定
            psInfo.Arguments = "/c " + xmlValue[CONFIG_ACTION_PATH];

            // The result does not depend on the command's exit code; only its completion is
            // awaited.
            Process openProcess = Process.Start(psInfo);
            openProcess.WaitForExit();
            openProcess.Close();

            return EXIT_NORMAL;
        }

        /// <summary>
        /// Runs clpjra_lbadmin.bat with the weight argument, parses the load percentage from its
        /// output and sets the node ratio to 100 minus the integer load.
        /// </summary>
        private int setTargetRatio() {
            int findInt = 0;

            if (xmlValue[CONFIG_WEIGHT_PATH].Length == 0 || !(File.Exists(xmlValue[CONFIG_WEIGHT_PATH]))) {
                return EXIT_ABNORMAL;
            }

            // プロセスの起動情報
            ProcessStartInfo prInfo = new ProcessStartInfo();

            // 環境変数の取得
            prInfo.FileName = Environment.GetEnvironmentVariable("ComSpec");

            // サブプロセスへの入出力設定
            prInfo.RedirectStandardInput = false;
            prInfo.RedirectStandardOutput = true;
            prInfo.UseShellExecute = false;
            prInfo.CreateNoWindow = true;

            // コマンドプロンプトへの引数設定
            prInfo.Arguments = "/c \"" + xmlValue[CONFIG_WEIGHT_PATH] + "\" weight";

            // プロセスの開始
            Process prProcess = Process.Start(prInfo);
            // Standard output is read to the end before WaitForExit, so the child cannot block on
            // a full pipe while this process waits.
            string retVal = prProcess.StandardOutput.ReadToEnd();

            // サブプロセスが終わるまで待ち
            prProcess.WaitForExit();

            // プロセスの終了
            prProcess.Close();

            //返却値から業務負荷の値を切り出す
            string targetResult = "";
            string loopResult = "";

            StringReader prStr = new StringReader(retVal);

            // Only the first line containing the prefix is used; if no line does, targetResult
            // stays "" and the check below fails.
            while ((loopResult = prStr.ReadLine()) != null) {
                findInt = loopResult.IndexOf(MESSAGE_WEIGHT_BEF);
                if (findInt >= 0) {
                    targetResult = loopResult.Substring(findInt);
                    break;
                }
            }

            // 返却値解析
            if (targetResult == null || !(targetResult.StartsWith(MESSAGE_WEIGHT_BEF))) {
                return EXIT_ABNORMAL;
            }

            string[] separator = { "\"" };
            // For example, 'The percent of the load is "27.3%"' splits into the prefix, "27.3%"
            // and an empty tail, so index 1 holds the value; it always exists because the prefix
            // ends in a quote.
            string[] resultString = targetResult.Split(separator, StringSplitOptions.None);

            //上記separator（"）によって返却される配列の2番目が負荷の値である（"27.3%"のような格式、空もある）
            resultString[1] = resultString[1].Trim().TrimEnd('%');
            if (string.IsNullOrEmpty(resultString[1])) {
                resultString[1] = "0";
            }
            // The check starts at the second character (WEIGHT_RATE is 1); any later character
            // that is not a digit or '.' turns the whole value into "0".
            for (int i = WEIGHT_RATE; i < resultString[1].Length; ++i) {
                if (!Char.IsNumber(resultString[1][i]) && resultString[1][i] != '.')
                {
                    resultString[1] = "0";
                }
            }

            //返却値調整処理---------
            decimal load;
            // Parsed with the invariant culture, so '.' is the decimal point. The cast truncates,
            // so 27.3 becomes 27, and an unparsable value becomes 0.
            int resultVal = decimal.TryParse(resultString[1], NumberStyles.Number, CultureInfo.InvariantCulture, out load) ? (int)load : 0;

            // A negative load becomes 0, giving ratio 100; a load of 100 or more becomes
            // MSG_NUM_EX, which is 99, giving ratio 1.
            if (resultVal < 0) {
                resultVal = 0;
            }
            else if (resultVal >= INIT_RATIO) {
                resultVal = MSG_NUM_EX;
            }

           // For example, load 27 gives ratio 73; the one-element array pairs with the one-element
           // node_list.
           long[] ratios = { INIT_RATIO - resultVal };

            //----------------------


            this.NodeAddress.set_ratio(node_list, ratios);

            return EXIT_NORMAL;
        }

        /// <summary>
        /// Used only by recoveryAction, to test the connection counter against zero.
        /// </summary>
        private ulong build64(CommonULong64 value)
        {
            return (ulong)(value.high << 32) | (uint)value.low;
        }

        /// <summary>
        /// processArgs installs this as ServicePointManager.CertificatePolicy, so it is consulted
        /// for the certificates on this process's HTTPS connections.
        /// </summary>
        public bool CheckValidationResult(ServicePoint srvPoint,
           X509Certificate certificate, WebRequest request,
           int certificateProblem)
        //Certificateのチェックを行っているコールバックメソッド
        //証明書に問題が無い(certificateProblemが0)場合のみ受け入れる
        {
            return certificateProblem == 0;
        }
    }
}
