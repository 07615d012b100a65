namespace Caltetix.HA.SystemResourceMonitor.SrmadminFunction {
    /// <summary>
    ///   ローカライズされた文字列などを検索するための、厳密に型指定されたリソース クラスです。
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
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
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Caltetix.HA.SystemResourceMonitor.SrmadminFunction.Resource", typeof(Resource).Assembly);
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
        
        internal static string AdminEnd {
            get {
                return ResourceManager.GetString("AdminEnd", resourceCulture);
            }
        }
        
        internal static string AdminStart {
            get {
                return ResourceManager.GetString("AdminStart", resourceCulture);
            }
        }
        
        internal static string Args {
            get {
                return ResourceManager.GetString("Args", resourceCulture);
            }
        }
        
        internal static string ArgumentFormatError {
            get {
                return ResourceManager.GetString("ArgumentFormatError", resourceCulture);
            }
        }
        
        internal static string CreateFile {
            get {
                return ResourceManager.GetString("CreateFile", resourceCulture);
            }
        }
        
        internal static string FailedOperationEvent {
            get {
                return ResourceManager.GetString("FailedOperationEvent", resourceCulture);
            }
        }
        
        internal static string MultipleExecFailed {
            get {
                return ResourceManager.GetString("MultipleExecFailed", resourceCulture);
            }
        }
        
        internal static string OperationEvent {
            get {
                return ResourceManager.GetString("OperationEvent", resourceCulture);
            }
        }
        
        internal static string ServiceChangeTimeOut {
            get {
                return ResourceManager.GetString("ServiceChangeTimeOut", resourceCulture);
            }
        }
        
        internal static string ServiceTimeOut {
            get {
                return ResourceManager.GetString("ServiceTimeOut", resourceCulture);
            }
        }
        
        internal static string SrmadminIsAlreadyStarted {
            get {
                return ResourceManager.GetString("SrmadminIsAlreadyStarted", resourceCulture);
            }
        }
        
        internal static string SRMNotRunning {
            get {
                return ResourceManager.GetString("SRMNotRunning", resourceCulture);
            }
        }
        
        internal static string SRMRunning {
            get {
                return ResourceManager.GetString("SRMRunning", resourceCulture);
            }
        }
        
        internal static string SRMServiceStatus {
            get {
                return ResourceManager.GetString("SRMServiceStatus", resourceCulture);
            }
        }
        
        internal static string SuccessOperationEvent {
            get {
                return ResourceManager.GetString("SuccessOperationEvent", resourceCulture);
            }
        }
        
        internal static string UsageBoot {
            get {
                return ResourceManager.GetString("UsageBoot", resourceCulture);
            }
        }
        
        internal static string UsageFlush {
            get {
                return ResourceManager.GetString("UsageFlush", resourceCulture);
            }
        }
        
        internal static string UsageHelp {
            get {
                return ResourceManager.GetString("UsageHelp", resourceCulture);
            }
        }
        
        internal static string UsageShutdown {
            get {
                return ResourceManager.GetString("UsageShutdown", resourceCulture);
            }
        }
        
        internal static string UsageStart {
            get {
                return ResourceManager.GetString("UsageStart", resourceCulture);
            }
        }
        
        internal static string UsageStop {
            get {
                return ResourceManager.GetString("UsageStop", resourceCulture);
            }
        }
    }
}
