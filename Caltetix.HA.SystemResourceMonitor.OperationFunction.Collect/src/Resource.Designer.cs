namespace Caltetix.HA.SystemResourceMonitor.OperationFunction {
    /// <summary>
    ///   厳密に型指定されたリソース クラスです。文字列を検索する等のリソースを処理します。
    /// </summary>
    // このクラスは StronglyTypedResourceBuilder クラスが ResGen
    // または Visual Studio のようなツールを使用して自動生成されました。
    // メンバーを追加または削除するには、.ResX ファイルを編集して、/str オプションと共に
    // ResGen を実行し直すか、または VS プロジェクトをビルドし直します。
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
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
        
        internal static string CollectEnd {
            get {
                return ResourceManager.GetString("CollectEnd", resourceCulture);
            }
        }
        
        internal static string CollectStart {
            get {
                return ResourceManager.GetString("CollectStart", resourceCulture);
            }
        }
        
        internal static string CpuComputeException {
            get {
                return ResourceManager.GetString("CpuComputeException", resourceCulture);
            }
        }
        
        internal static string NotCpuCount {
            get {
                return ResourceManager.GetString("NotCpuCount", resourceCulture);
            }
        }
        
        internal static string NotLastSysCpuTime {
            get {
                return ResourceManager.GetString("NotLastSysCpuTime", resourceCulture);
            }
        }
        
        internal static string NotPerfOSSystem {
            get {
                return ResourceManager.GetString("NotPerfOSSystem", resourceCulture);
            }
        }
        
        internal static string NotPerfProcData {
            get {
                return ResourceManager.GetString("NotPerfProcData", resourceCulture);
            }
        }
        
        internal static string NotPerfSysTotalData {
            get {
                return ResourceManager.GetString("NotPerfSysTotalData", resourceCulture);
            }
        }
        
        internal static string NotSystemData {
            get {
                return ResourceManager.GetString("NotSystemData", resourceCulture);
            }
        }
        
        internal static string SysCpuComputeException {
            get {
                return ResourceManager.GetString("SysCpuComputeException", resourceCulture);
            }
        }
        
        internal static string WMIErr {
            get {
                return ResourceManager.GetString("WMIErr", resourceCulture);
            }
        }
        
        internal static string WMIissued {
            get {
                return ResourceManager.GetString("WMIissued", resourceCulture);
            }
        }
    }
}
