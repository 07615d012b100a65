namespace Caltetix.HA.SystemResourceMonitor.CommonFunction
{
	//----------------------------------------------------------
	// 列挙型
	//----------------------------------------------------------

	#region 内部処理用

	/// <summary>
	/// WMI クラス名
	/// </summary>
	public enum CollectCoreWmiName
	{
		/// <summary>
		/// Members are passed as WMI class names via ToString(), so renaming a member changes the
		/// query.
		/// </summary>
		Win32_OperatingSystem,
		Win32_PerfRawData_PerfOS_System,
		Win32_PerfRawData_Counters_ProcessorInformation,
		Win32_PerfRawData_PerfOS_Processor,
		Win32_PerfRawData_PerfProc_Process,
		Win32_Process
	}

	/// <summary>
	/// 異常リソース
	/// </summary>
	public enum ErrType
	{
		memleak,//メモリリーク
		fileleak,//プロセスファイルリーク
		cpu,//CPU
		threadleak,//スレッドリーク
		proc_count,//プロセス数
		memsize,//メモリ使用量
		swchunk,//スワップチャンク枯渇
		fragment,//断片化
		filesystem// ディスクの全体空き容量
	}

	/// <summary>
	/// テーブルの名前
	/// </summary>
	public enum TableName
	{
		OSystem,//システム情報
		PerfOSSystem,//パフォーマンスデータ
		PerfOSProcessor,//プロセッサパフォーマンスデータ
		PerfProcProcess,//プロセスパフォーマンスデータ
		Process,//プロセス情報
		AnalyzeProcessInfo,  //アプリケーション異常解析プロセス情報
		Disk //ディスク情報
	}
	/// <summary>
	/// テーブルの名前
	/// </summary>
	public enum TableNameDiskCapacity
	{
		DiskMonCapacity//Capacityコレクト結果
	}



	/// <summary>
	/// 起動操作の種別
	/// </summary>
	public enum EventControlType
	{
		/// <summary>
		/// 不明
		/// </summary>
		Unknown
		/// <summary>
		/// 停止操作
		/// </summary>
		, Stop
		/// <summary>
		/// 開始操作
		/// </summary>
		, Start
		/// <summary>
		/// 情報ファイル出力操作
		/// </summary>
		, Flush
		/// <summary>
		/// クラスタシャットダウン操作
		/// </summary>
		, Shutdown
		/// <summary>
		/// クラスタ起動操作
		/// </summary>
		, Boot
		/// <summary>
		/// 設定ファイル再読込操作
		/// </summary>
		, Reload

	}

	/// <summary>
	/// コレクトログ解析の使用するパラメータ名
	/// </summary>
	public enum BehindParameter
	{
		/// <summary>
		/// ANALYZE_FILE_SIZE
		/// </summary>
		ANALYZE_FILE_SIZE,
		/// <summary>
		/// ANALYZE_FILE_NUM
		/// </summary>
		ANALYZE_FILE_NUM,

	}
	
	
	/// <summary>
	/// モード
	/// </summary>
	public enum ActionProcessMode
	{
		/// <summary>
		/// 許可
		/// </summary>
		Allow,
		/// <summary>
		/// 非許可
		/// </summary>
		Deny
	}

	#endregion

	#region WMI
	
	/// <summary>
	/// WMIの返回り値
	/// </summary>
	public enum ErrorWMIReturnCode : uint
	{
		/// <summary>
		/// コールが失敗した
		/// </summary>
		CallFailed = 0x80041001,
		/// <summary>
		/// アクセス権限が無い
		/// </summary>
		NotPermission = 0x80041003,
		/// <summary>
		/// 予期しないエラーが発生した
		/// </summary>
		UnexpectedError = 0x8004100A,
		/// <summary>
		/// 名前空間が見つからない
		/// </summary>
		NamespaceNotFound = 0x8004100E,
		/// <summary>
		/// プロバイダが対応していない
		/// </summary>
		ProviderNotCorresponding = 0x80041011,
		/// <summary>
		/// プロバイダの応答が不正である
		/// </summary>
		ProviderIncorrect = 0x80041012,
		/// <summary>
		/// プロバイダが見つからない
		/// </summary>
		NotLocateProvider = 0x80041013,
		/// <summary>
		/// プロバイダが初期化出来ない
		/// </summary>
		FailedInitialize = 0x80041014,
		/// <summary>
		/// アプリケーションが要求を取り消した(非同期)
		/// </summary>
		AsynchronousCanceled = 0x80041032,
		/// <summary>
		/// ディスク容量不足
		/// </summary>
		OutOfSpace = 0x8004103B,
		/// <summary>
		/// オペレーションを再度行う必要がある
		/// </summary>
		RequestRestore = 0x80041060,
		/// <summary>
		/// ロケールが対応していない（LCID指定時)
		/// </summary>
		LocaleNotSupported = 0x8004106F,
		/// <summary>
		/// プロバイダが登録されていない
		/// </summary>
		ProviderNotRegistered = 0x80041075
	}
	#endregion
}
