namespace Caltetix.HA.SystemResourceMonitor.OperationFunction {
    /// <summary>
    ///   ローカライズされた文字列などを検索するための、厳密に型指定されたリソース クラスです。
    /// </summary>
    // このクラスは StronglyTypedResourceBuilder というクラスが ResGen
    // または Visual Studio のようなツールを使用して自動生成されました。
    // メンバーを追加または削除するには、.ResX ファイルを編集して、/str オプションと共に
    // ResGen を実行し直すか、または VS プロジェクトをビルドし直します。
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resource {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resource() {
        }
        
        /// <summary>
        ///   このクラスで使用されているキャッシュされた ResourceManager インスタンスを返します。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Caltetix.HA.SystemResourceMonitor.OperationFunction.Resource", typeof(Resource).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   厳密に型指定されたこのリソース クラスを使用して、すべての検索リソースの
        ///   現在のスレッドの CurrentUICulture プロパティをオーバーライドします。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string AddedLeakDisk {
            get {
                return ResourceManager.GetString("AddedLeakDisk", resourceCulture);
            }
        }
        
        internal static string AddedLeakProcess {
            get {
                return ResourceManager.GetString("AddedLeakProcess", resourceCulture);
            }
        }
        
        internal static string AnalyzeEnd {
            get {
                return ResourceManager.GetString("AnalyzeEnd", resourceCulture);
            }
        }
        
        internal static string AnalyzeStart {
            get {
                return ResourceManager.GetString("AnalyzeStart", resourceCulture);
            }
        }
        
        internal static string AnalyzeSystemInfoIsNull {
            get {
                return ResourceManager.GetString("AnalyzeSystemInfoIsNull", resourceCulture);
            }
        }
        
        internal static string AnomalyDetectionDiskCapacity {
            get {
                return ResourceManager.GetString("AnomalyDetectionDiskCapacity", resourceCulture);
            }
        }
        
        internal static string DeletedAnalyzeSystemInfo {
            get {
                return ResourceManager.GetString("DeletedAnalyzeSystemInfo", resourceCulture);
            }
        }
        
        internal static string DisplaySgParam {
            get {
                return ResourceManager.GetString("DisplaySgParam", resourceCulture);
            }
        }
        
        internal static string FailedRegex {
            get {
                return ResourceManager.GetString("FailedRegex", resourceCulture);
            }
        }
        
        internal static string FailedXMLOutput {
            get {
                return ResourceManager.GetString("FailedXMLOutput", resourceCulture);
            }
        }
        
        internal static string FoundIgnoreProcess_1 {
            get {
                return ResourceManager.GetString("FoundIgnoreProcess_1", resourceCulture);
            }
        }
        
        internal static string FoundIgnoreProcess_2 {
            get {
                return ResourceManager.GetString("FoundIgnoreProcess_2", resourceCulture);
            }
        }
        
        internal static string FoundIgnoreProcess_3 {
            get {
                return ResourceManager.GetString("FoundIgnoreProcess_3", resourceCulture);
            }
        }
        
        internal static string FoundSystemLeak {
            get {
                return ResourceManager.GetString("FoundSystemLeak", resourceCulture);
            }
        }
        
        internal static string FunctionError {
            get {
                return ResourceManager.GetString("FunctionError", resourceCulture);
            }
        }
        
        internal static string LeakDiskNotExist {
            get {
                return ResourceManager.GetString("LeakDiskNotExist", resourceCulture);
            }
        }
        
        internal static string LeakDiskNotExistForDiskCapacity {
            get {
                return ResourceManager.GetString("LeakDiskNotExistForDiskCapacity", resourceCulture);
            }
        }
        
        internal static string LeakProcessNotExist {
            get {
                return ResourceManager.GetString("LeakProcessNotExist", resourceCulture);
            }
        }
        
        internal static string MethodEnd {
            get {
                return ResourceManager.GetString("MethodEnd", resourceCulture);
            }
        }
        
        internal static string MethodStart {
            get {
                return ResourceManager.GetString("MethodStart", resourceCulture);
            }
        }
        
        internal static string NotAnalyzeDisk {
            get {
                return ResourceManager.GetString("NotAnalyzeDisk", resourceCulture);
            }
        }
        
        internal static string NoticeCheckIsOverThanTotalDiskSize {
            get {
                return ResourceManager.GetString("NoticeCheckIsOverThanTotalDiskSize", resourceCulture);
            }
        }
        
        internal static string NotSupportOS {
            get {
                return ResourceManager.GetString("NotSupportOS", resourceCulture);
            }
        }
        
        internal static string SkipXMLOutput {
            get {
                return ResourceManager.GetString("SkipXMLOutput", resourceCulture);
            }
        }
        
        internal static string WarningCheckIsOverThanTotalDiskSize {
            get {
                return ResourceManager.GetString("WarningCheckIsOverThanTotalDiskSize", resourceCulture);
            }
        }
    }
}
