/*
 * Flattens one operating-system record, given as a string-to-string dictionary, into typed
 * properties together with the caller's collection time. Each value goes through the Common getter
 * that matches the property's type, so a missing or unparsable entry never throws but leaves "",
 * false or 0. The properties up to WindowsDirectory have private setters and are fixed once
 * construction ends. The trailing group, from MemoryCurrentSize to OSName, is filled from the same
 * dictionary but has public setters, so other code can overwrite it later.
 */
using System;
using System.Collections.Generic;

namespace Caltetix.HA.SystemResourceMonitor.ConfigurationFunction
{
    /// <summary>
    /// オペレーティングシステムのクラスです。
    /// </summary>
    public class OSystem : SRMTableBase
    {
        /// <summary> 起動元ドライブ </summary>
        public string BootDevice { get; private set; }

        /// <summary> OSのビルド番号 </summary>
        public string BuildNumber { get; private set; }

        /// <summary> ビルド形式 </summary>
        public string BuildType { get; private set; }

        /// <summary> 名前（短縮表記） </summary>
        public string Caption { get; private set; }

        /// <summary> コードページ </summary>
        public string CodeSet { get; private set; }

        /// <summary> 国または地域のコード </summary>
        public string CountryCode { get; private set; }

        /// <summary> 作成クラスの名前 </summary>
        public string CreationClassName { get; private set; }

        /// <summary> CSの作成クラスのクラス名 </summary>
        public string CSCreationClassName { get; private set; }

        /// <summary> サービスパック用RCの最小バージョン </summary>
        public string CSDVersion { get; private set; }

        /// <summary> 名前 </summary>
        public string CSName { get; private set; }

        /// <summary> 時間帯を、現地時間とGMTとの差（分）で表した値 / 現地のタイムゾーン情報 </summary>
        public short CurrentTimeZone { get; private set; }

        /// <summary> DEP有効設定状態（on：有効、off：無効） 標準： 32bit上で動くアプリケーションに対するDEP有効設定状態 </summary>
        public bool DataExecutionPrevention_32BitApplications { get; private set; }

        /// <summary> Data Execution Preventionの可用性情報（on：DEP機能有効、off：DEP機能無効） </summary>
        public bool DataExecutionPrevention_Available { get; private set; }

        /// <summary> OSドライバーを各Data Execution Prevention設定で起動するかどうか（on：DEP有効、off：DEP無効） </summary>
        public bool DataExecutionPrevention_Drivers { get; private set; }

        /// <summary> DEPサポートポリシー（0：オプトインモード、1：オプトアウトモード、2：常時On、3：常時Off） </summary>
        public byte DataExecutionPrevention_SupportPolicy { get; private set; }

        /// <summary> デバッグ・フラグ（on：デバッグ情報を含む、off：デバッグ情報を含まない） </summary>
        public bool Debug { get; private set; }

        /// <summary> 記述 </summary>
        public string Description { get; private set; }

        /// <summary> 分散システムの場合（on：分散システムである、off：分散システムでない） </summary>
        public bool Distributed { get; private set; }

        /// <summary> OSのエンコードレベル（0：40ビット、1：128ビット） </summary>
        public uint EncryptionLevel { get; private set; }

        /// <summary> 優先度付きの処理（1：標準の優先度、2：上昇した優先度、>3：増分の上昇） </summary>
        public byte ForegroundApplicationBoost { get; private set; }

        /// <summary> 空き物理メモリ（Kbyte）/物理メモリの空き容量（Kbyte）<br />
        /// WorkingSetIncreaseBytesと同じ値。<br />
        /// 漏洩判定には採用しない - 使用できる物理メモリスペースを表し、ハードページフォールトの間のメモリ接続時間を延長する能力を示す値です。<br />
        /// ファイルシステムキャッシュはメモリ不足の状態に整合します。<br />
        /// キャッシュは変転的で、急速に広がることがあります。<br />
        /// システム登録の機能メモリの再接続時間を延長する代わりに、検索キャッシュメモリを回復できることからバイスすることです。</summary>
        public ulong FreePhysicalMemory { get; private set; }

        /// <summary> ページング進行中のバイト数。<br />
        /// ページング・ファイルに存在している非使用のバイト数。<br />
        /// 有効なメモリを追加するのは、ページング・ファイルまたはページング・ファイルを拡張することで行える。<br />
        /// ページング・ファイルに残りが全くない場合、他の物理メモリは拡張されない。</summary>
        public ulong FreeSpaceInPagingFiles { get; private set; }

        /// <summary> Kbyte単位の非使用バーチャルメモリ容量/ 使用可能なバーチャルメモリのサイズ </summary>
        public ulong FreeVirtualMemory { get; private set; }

        /// <summary> OSがインストールされた日付。/ OSをインストールした日付・時刻 </summary>
        public string InstallDate { get; private set; }

        /// <summary> 大きいシステムのキャッシュがメモリに設定されているかどうかを識別（1：OSは大きいシステムのキャッシュのサイズで分配される、0：OSは小さいシステムのキャッシュのサイズで分配される） </summary>
        public uint LargeSystemCache { get; private set; }

        /// <summary> 最後にコンピュータのオペレーティングシステムが起動した時刻。/ 最後にブートアップの時のローカル日付と時刻 </summary>
        public string LastBootUpTime { get; private set; }

        /// <summary> ローカル日付と時刻。可能な場合は、オペレーティングシステムの国地方語の機能を使用し、ローカル日付と時刻を示すデータを読む。/ ローカル日付と時刻 </summary>
        public string LocalDateTime { get; private set; }

        /// <summary> 国別設定。可能な場合は、オペレーティングシステムの国地方語の機能を使用し、ローカル日付と時刻を示すデータを読む。<br />
        /// Win32では、“言語識別子”のみをこのプロパティーは返している。/ OSがインストールされている場所。 </summary>
        public string Locale { get; private set; }

        /// <summary> メーカ </summary>
        public string Manufacturer { get; private set; }

        /// <summary> 許容された同時プロセス数 / 許容された同時プロセス数大抵は４２９４９６７２９５であるがこのオペレーティングシステムのバージョンでは、設定すべきでない。 OSのプロセスの最大数。</summary>
        public uint MaxNumberOfProcesses { get; private set; }

        /// <summary> 実プロセスの最大サイズ（単位はKbyte）/その時点でイベントログに列挙する最大KByte数 </summary>
        public ulong MaxProcessMemorySize { get; private set; }

        /// <summary> 名前 </summary>
        public string Name { get; private set; }

        /// <summary> マシン上の現在のユーザーの最大許容人数値０はユーザー数が無制限である。ユーザーの制限付きのオペレーティングシステムのバージョンでは、この飛び出し窓は値０を含む。<br />
        /// １以上の値は、許可ユーザー数を提供する。明確なユーザー・リミットもなく、オペレーティングシステムのバージョンの上では、この飛び出し窓は値０を含む。<br />
        /// コンピューターのオペレーティング・システムにライセンスされたサーバー・ユーザーアクセスの数 / マシンでライセンスされているユーザーの最大数</summary>
        public uint NumberOfLicensedUsers { get; private set; }

        /// <summary> 現在実行中のプロセス数 / 現在実行中のプロセスの数 </summary>
        public uint NumberOfProcesses { get; private set; }

        /// <summary> マシン上の現在のユーザーの数 / 現在のユーザーの数 </summary>
        public uint NumberOfUsers { get; private set; }

        /// <summary> 組織 </summary>
        public string Organization { get; private set; }

        /// <summary> OSで使用する言語 </summary>
        public uint OSLanguage { get; private set; }

        /// <summary> OSのサービスおよびスイート情報を摘出する </summary>
        public uint OSProductSuite { get; private set; }

        /// <summary> OSタイプ / OSの種類 </summary>
        public ushort OSType { get; private set; }

        /// <summary> OSTypeが“その他“の値を取る場合の、OS（オペレーティングシステム）のタイプの記述 </summary>
        public string OtherTypeDescription { get; private set; }

        /// <summary> Plus PackのGUID（Global Unique Identifier） </summary>
        public string PlusProductID { get; private set; }

        /// <summary> Plus Packの名前とバージョンをデータベースに登録 </summary>
        public string PlusVersionNumber { get; private set; }

        /// <summary> OSは、マシン上の主なオペレーティングシステムかどうか </summary>
        public bool Primary { get; private set; }

        /// <summary> 製品タイプ（1：ワークステーション、2：コントローラ、3：サーバ） </summary>
        public uint ProductType { get; private set; }

        /// <summary> CPUタイムスライスの最小時間（単位はmsec） </summary>
        public byte QuantumLength { get; private set; }

        /// <summary> CPUタイムスライスの制限方式（0：固定、1：可変） </summary>
        public byte QuantumType { get; private set; }

        /// <summary> OSの登録ユーザ名 / OSの登録ユーザー </summary>
        public string RegisteredUser { get; private set; }

        /// <summary> OSのシリアル番号 </summary>
        public string SerialNumber { get; private set; }

        /// <summary> OSの最新サービスパックのメジャー番号 </summary>
        public ushort ServicePackMajorVersion { get; private set; }

        /// <summary> OSの最新サービスパックの副番号 </summary>
        public ushort ServicePackMinorVersion { get; private set; }

        /// <summary> Kbyteで保存されたページング・ファイル中のスペース容量/ ページファイルの現行サイズ </summary>
        public ulong SizeStoredInPagingFiles { get; private set; }

        /// <summary> 状態 </summary>
        public string Status { get; private set; }

        /// <summary> Windows NT - システムにインストールされているデータセンタ、分散などのオペレーティングシステム製品を特定するのに使われるビット・フラグ。 <br />
        /// Suite InformationはOSExtendedTypeNameで洗練されたアスキーコードの名になった<br />
        /// SysteInstalledProductID<br />
        /// OSExtendedType<br />
        /// OSExtendedTypeName<br />
        /// SystemExtendedTypeID<br />
        /// SystemWin64OnWin32<br />
        /// Win64OnWin32UnknownDLLsCount<br />
        /// Win64OnWin32UnknownDLLsLoaded<br />
        /// OSSKU<br />
        /// PathToInstalledOSDir<br />
        /// ProcessID</summary>
        public uint SuiteMask { get; private set; }

        /// <summary> SystemDriveから始動しないコンピュータの上で、BootDeviceプロパティーはシステムスタートアップスペースへ向けられる。 / 起動ディスクドライブ名 </summary>
        public string SystemDevice { get; private set; }

        /// <summary> Windows NTのベースプロパティー、例えば、SystemDirectory = C:\WINNT５システム情報のために使われる。<br />
        /// プロパティーに付いては、ＶＢスクリプトを使う値を入手できる相手のGetObject機能で使用する、次のシンタックスを参照。<br />
        /// システムディレクトリ</summary>
        public string SystemDirectory { get; private set; }

        /// <summary> AプロパティーWindows NTのベース、例えば、SystemDrive = C：システム情報のために使われる。プロパティーに付いては、ＶＢスクリプトを使う値を入手できる相手のGetObject機能で使用する、次のシンタックスを参照しなさい。/ システムディレクトリが存在するディスクのドライブ名 </summary>
        public string SystemDrive { get; private set; }

        /// <summary> システムでの乗っ取りのスワップスペース / 割り当て可能な交換ファイルサイズ（Kbyte）- 正確性を改善するpageSizeを乗じる </summary>
        public ulong TotalSwapSpaceSize { get; private set; }

        /// <summary> 総数、Kbyte単位（物理、紙上）、オペレーティングシステムによって管理されるメモリー/ 合計バーチャルメモリサイズ </summary>
        public ulong TotalVirtualMemorySize { get; private set; }

        /// <summary> Kbyteで物理メモリー合計容量 </summary>
        public ulong TotalVisibleMemorySize { get; private set; }

        /// <summary> バージョン </summary>
        public string Version { get; private set; }

        /// <summary> Windows NTのベース、例えば、WindowsDirectory = WINNTのために使われるプロパティー。システム情報。/ WINDOWSディレクトリのバス名 </summary>
        public string WindowsDirectory { get; private set; }


        /// <summary> コンストラクタ
        /// <br /> 親クラスのCIM_OperatingSystemとWin32_OperatingSystemのプロパティを連結して使用
        /// </summary>
        /// <param name="obj">値オブジェクト</param>
        /// <param name="collectTime">取得日時(yyyyMMddHHmmss)</param>
        public OSystem(Dictionary<string, string> obj, string collectTime)
        {
            // The yyyyMMddHHmmss format named for collectTime is not checked here; any string,
            // including null, is stored.
            CollectTime = collectTime;
            // GetValueToString catches every exception, so a null obj, an absent key or a null
            // stored value all give "" rather than an error.
            BootDevice = Common.GetValueToString(obj, "BootDevice");
            // BuildNumber is kept as text, so no parse can fail and turn it into 0.
            BuildNumber = Common.GetValueToString(obj, "BuildNumber");
            BuildType = Common.GetValueToString(obj, "BuildType");
            // Caption and the other descriptive strings keep the source text exactly, with no
            // trimming or case change.
            Caption = Common.GetValueToString(obj, "Caption");
            // CodeSet stays a string, so a code page such as "932" is never converted to a number
            // here.
            CodeSet = Common.GetValueToString(obj, "CodeSet");
            // CountryCode is text as well, so a value with leading zeros keeps them.
            CountryCode = Common.GetValueToString(obj, "CountryCode");
            CreationClassName = Common.GetValueToString(obj, "CreationClassName");
            CSCreationClassName = Common.GetValueToString(obj, "CSCreationClassName");
            // An absent CSDVersion gives "" rather than null, so callers can test for empty text
            // without a null check.
            CSDVersion = Common.GetValueToString(obj, "CSDVersion");
            // CSName is read with the same key spelling as the property; the key is matched by the
            // dictionary's own comparer.
            CSName = Common.GetValueToString(obj, "CSName");
            // CurrentTimeZone is the signed offset from GMT in minutes, such as "-300" west of GMT.
            CurrentTimeZone = Common.GetValueToInt16(obj, "CurrentTimeZone");
            // bool.TryParse accepts only "True" or "False" in any letter case, so "1", "yes" or a
            // missing key all give false, and false cannot be told from absent.
            DataExecutionPrevention_32BitApplications = Common.GetValueToBoolean(obj, "DataExecutionPrevention_32BitApplications");
            // The availability flag is parsed separately from the policy flags; nothing here
            // checks that they agree.
            DataExecutionPrevention_Available = Common.GetValueToBoolean(obj, "DataExecutionPrevention_Available");
            DataExecutionPrevention_Drivers = Common.GetValueToBoolean(obj, "DataExecutionPrevention_Drivers");
            // SupportPolicy parses as a byte: "3" gives 3, but "256", "-1" or a missing key give
            // 0, the same as a real 0.
            DataExecutionPrevention_SupportPolicy = Common.GetValueToByte(obj, "DataExecutionPrevention_SupportPolicy");
            // Debug follows the same true-or-false parse, with false for anything unreadable.
            Debug = Common.GetValueToBoolean(obj, "Debug");
            Description = Common.GetValueToString(obj, "Description");
            // Distributed is false both when the source says False and when the key is missing.
            Distributed = Common.GetValueToBoolean(obj, "Distributed");
            // EncryptionLevel is stored as whatever whole number arrives; nothing maps it onto the
            // two levels listed in its comment.
            EncryptionLevel = Common.GetValueToUInt32(obj, "EncryptionLevel");
            // ForegroundApplicationBoost is a byte, so only "0" to "255" survive; a larger value
            // becomes 0.
            ForegroundApplicationBoost = Common.GetValueToByte(obj, "ForegroundApplicationBoost");
            // Memory sizes are stored without unit conversion; if the source gives kilobytes,
            // "2097152" stays 2097152.
            FreePhysicalMemory = Common.GetValueToUInt64(obj, "FreePhysicalMemory");
            FreeSpaceInPagingFiles = Common.GetValueToUInt64(obj, "FreeSpaceInPagingFiles");
            // FreeVirtualMemory is not checked against TotalVirtualMemorySize; each is parsed
            // independently.
            FreeVirtualMemory = Common.GetValueToUInt64(obj, "FreeVirtualMemory");
            // InstallDate stays a raw string; it is not parsed into a DateTime, so its format is
            // whatever the source sends.
            InstallDate = Common.GetValueToString(obj, "InstallDate");
            LargeSystemCache = Common.GetValueToUInt32(obj, "LargeSystemCache");
            // LastBootUpTime and LocalDateTime are also raw strings, stored side by side with no
            // comparison or time arithmetic.
            LastBootUpTime = Common.GetValueToString(obj, "LastBootUpTime");
            LocalDateTime = Common.GetValueToString(obj, "LocalDateTime");
            // Locale is text, so a value such as "0409" keeps its leading zero, which a numeric
            // parse would drop.
            Locale = Common.GetValueToString(obj, "Locale");
            Manufacturer = Common.GetValueToString(obj, "Manufacturer");
            // The largest uint, 4294967295, fits exactly, while any larger number fails to parse
            // and is stored as 0.
            MaxNumberOfProcesses = Common.GetValueToUInt32(obj, "MaxNumberOfProcesses");
            // MaxProcessMemorySize is ulong, so it keeps values beyond the uint range used for
            // process counts.
            MaxProcessMemorySize = Common.GetValueToUInt64(obj, "MaxProcessMemorySize");
            Name = Common.GetValueToString(obj, "Name");
            // A missing key also gives 0, which this property's own comment reads as unlimited, so
            // the two cases look the same.
            NumberOfLicensedUsers = Common.GetValueToUInt32(obj, "NumberOfLicensedUsers");
            // NumberOfProcesses is a snapshot taken at collection time and is not compared with
            // MaxNumberOfProcesses here.
            NumberOfProcesses = Common.GetValueToUInt32(obj, "NumberOfProcesses");
            // NumberOfUsers parses as uint, so a value with a minus sign gives 0.
            NumberOfUsers = Common.GetValueToUInt32(obj, "NumberOfUsers");
            Organization = Common.GetValueToString(obj, "Organization");
            // OSLanguage is kept as a number; no lookup into a culture or language name happens
            // here.
            OSLanguage = Common.GetValueToUInt32(obj, "OSLanguage");
            // OSProductSuite is stored whole; no individual flag bits are separated out.
            OSProductSuite = Common.GetValueToUInt32(obj, "OSProductSuite");
            // OSType is a ushort, so values 0 to 65535 are kept and "70000" becomes 0.
            OSType = Common.GetValueToUInt16(obj, "OSType");
            // OtherTypeDescription is read whatever OSType holds; an absent value gives "".
            OtherTypeDescription = Common.GetValueToString(obj, "OtherTypeDescription");
            PlusProductID = Common.GetValueToString(obj, "PlusProductID");
            PlusVersionNumber = Common.GetValueToString(obj, "PlusVersionNumber");
            // Primary is true only when the text parses as true; any other value or a missing key
            // gives false.
            Primary = Common.GetValueToBoolean(obj, "Primary");
            // ProductType is not checked against the 1 to 3 range listed in its comment; any uint
            // is stored.
            ProductType = Common.GetValueToUInt32(obj, "ProductType");
            // QuantumLength and QuantumType are bytes, so values above 255 are stored as 0.
            QuantumLength = Common.GetValueToByte(obj, "QuantumLength");
            QuantumType = Common.GetValueToByte(obj, "QuantumType");
            // RegisteredUser holds the source's text as is.
            RegisteredUser = Common.GetValueToString(obj, "RegisteredUser");
            SerialNumber = Common.GetValueToString(obj, "SerialNumber");
            // A missing service pack version gives 0, the same as a real major version of 0.
            ServicePackMajorVersion = Common.GetValueToUInt16(obj, "ServicePackMajorVersion");
            ServicePackMinorVersion = Common.GetValueToUInt16(obj, "ServicePackMinorVersion");
            // SizeStoredInPagingFiles is ulong and is not compared with FreeSpaceInPagingFiles
            // here.
            SizeStoredInPagingFiles = Common.GetValueToUInt64(obj, "SizeStoredInPagingFiles");
            // Status stays as text; no state is derived from it here.
            Status = Common.GetValueToString(obj, "Status");
            // SuiteMask is kept as one uint; no bit is tested here.
            SuiteMask = Common.GetValueToUInt32(obj, "SuiteMask");
            SystemDevice = Common.GetValueToString(obj, "SystemDevice");
            SystemDirectory = Common.GetValueToString(obj, "SystemDirectory");
            // SystemDrive, SystemDevice and SystemDirectory are separate strings; nothing here
            // checks that the directory lies on that drive.
            SystemDrive = Common.GetValueToString(obj, "SystemDrive");
            // TotalSwapSpaceSize is stored as received; no page-size multiplication is applied
            // here.
            TotalSwapSpaceSize = Common.GetValueToUInt64(obj, "TotalSwapSpaceSize");
            TotalVirtualMemorySize = Common.GetValueToUInt64(obj, "TotalVirtualMemorySize");
            // TotalVisibleMemorySize is kept in the source's unit, like the free-memory values.
            TotalVisibleMemorySize = Common.GetValueToUInt64(obj, "TotalVisibleMemorySize");
            Version = Common.GetValueToString(obj, "Version");
            // WindowsDirectory is the last of the private-set properties filled here.
            WindowsDirectory = Common.GetValueToString(obj, "WindowsDirectory");
            // OSName and the values below come from the same obj but land in properties with
            // public setters, so later code can replace them.
            OSName = Common.GetValueToString(obj, "OSName");
            // MemoryCurrentSize and SwapCurrentSize are ulong, so a fraction or a negative value
            // becomes 0.
            MemoryCurrentSize = Common.GetValueToUInt64(obj, "MemoryCurrentSize");
            SwapCurrentSize = Common.GetValueToUInt64(obj, "SwapCurrentSize");
            // CPUCount reads 0 when the key is missing, so a divisor taken from it would be 0.
            CPUCount = Common.GetValueToUInt32(obj, "CPUCount");
            // CPUUtilization is a uint, so a fractional reading such as "37.5" fails to parse and
            // is stored as 0, not 37.
            CPUUtilization = Common.GetValueToUInt32(obj, "CPUUtilization");
            // ThreadCurrentCount and FileCurrentCount are uint totals; values beyond 4294967295
            // become 0.
            ThreadCurrentCount = Common.GetValueToUInt32(obj, "ThreadCurrentCount");
            FileCurrentCount = Common.GetValueToUInt32(obj, "FileCurrentCount");
            // TickTime stays a string; no tick-to-DateTime conversion is applied here.
            TickTime = Common.GetValueToString(obj, "TickTime");
        }

        /// <summary>取得した物理メモリサイズ</summary>
        public ulong MemoryCurrentSize { get; set; }

        /// <summary>取得したスワップサイズ</summary>
        public ulong SwapCurrentSize { get; set; }

        /// <summary>取得したCPUコア数 </summary>
        public uint CPUCount { get; set; }

        /// <summary>取得したCPU使用率 </summary>
        public uint CPUUtilization { get; set; }

        /// <summary>取得した監視対象のスレッド総数 </summary>
        public uint ThreadCurrentCount { get; set; }

        /// <summary>取得したファイル総数 </summary>
        public uint FileCurrentCount { get; set; }

        /// <summary>OS稼働時間(Win32_OperatingSystemの取得と同時刻：Tick値) </summary>
        public string TickTime { get; set; }

        /// <summary>OSのユーザーが提供する名前</summary>
        public string OSName { get; set; }
    }
}
