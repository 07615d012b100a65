using System;
using System.Collections.Generic;

namespace Caltetix.HA.SystemResourceMonitor.CommonFunction
{
    /// <summary>
    /// レジストリが取得できないときの例外
    /// </summary>
    public class RegistryNotGetException : Exception
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public RegistryNotGetException() { }
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="message">メッセージ</param>
        public RegistryNotGetException(string message) : base(message) { }
    }

    /// <summary>
    /// 解析時に起こる例外
    /// </summary>
    public class AnalyseException : Exception
    {

        /// <summary>
        /// プロセスリストを保持する
        /// </summary>
        public Dictionary<uint, AnalyzeResult> AnalyzeResultDict { get; private set; }

        /// <summary>
        /// システムリソースを解析したかを保持する
        /// </summary>
        public bool AnalyzeSystemResult { get; private set; }

        /// <summary>
        /// ディスクリストを保持する
        /// </summary>
        public List<AnalyzeDiskResult> AnalyzeDiskResultList { get; private set; }

        /// <summary>
        /// ディスクの容量の解析結果を保持する
        /// </summary>
        public List<AnalyzeDiskResult> AnalyzeDiskCapacityResultList { get; private set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public AnalyseException() { }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="analyzeResultDict">プロセスリスト</param>
        /// <param name="analyzeSystemResult">システムリソースを解析したか</param>
        public AnalyseException(Dictionary<uint, AnalyzeResult> analyzeResultDict, bool analyzeSystemResult,
            List<AnalyzeDiskResult> analyzeDiskResultList, List<AnalyzeDiskResult> analyzeDiskCapacityResultList)
        {
            // Analysis results gathered so far travel with the exception, so the catcher can still
            // use them. The parameterless constructor leaves all four properties null.
            this.AnalyzeResultDict = analyzeResultDict;
            this.AnalyzeSystemResult = analyzeSystemResult;
            this.AnalyzeDiskResultList = analyzeDiskResultList;
            this.AnalyzeDiskCapacityResultList = analyzeDiskCapacityResultList;
        }
    }

    /// <summary>
    /// SG設定ファイルに値が存在しなかった時に起こる例外
    /// </summary>
    public class SGSettingFileErrorException : Exception
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public SGSettingFileErrorException() { }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="message">メッセージ</param>
        public SGSettingFileErrorException(string message) : base(message) { }
    }

    /// <summary>
    /// SG設定ファイルが読み込めなかった場合に起こる例外
    /// </summary>
    public class SGFileReadException : Exception
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public SGFileReadException() { }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="message">メッセージ</param>
        public SGFileReadException(string message) : base(message) { }
    }

    /// <summary>
    /// SG設定ファイルの値が不足または想定外の型の場合に起こる例外
    /// </summary>
    public class SGFileValueErrorException : Exception
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public SGFileValueErrorException() { }
    }

    /// <summary>
    /// EventControlで起こる重複を知らせる例外
    /// </summary>
    public class DuplicateEventControlException : Exception
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public DuplicateEventControlException() { }
    }

    /// <summary>
    /// 起動操作の生成で起こる例外
    /// </summary>
    public class CreateOperationException : Exception
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CreateOperationException() { }
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="message">メッセージ</param>
        public CreateOperationException(string message) : base(message) { }
    }

    /// <summary>
    /// 起動操作の削除で起こる例外
    /// </summary>
    public class DeleteOperationException : Exception
    {
        /// <summary>
        /// 削除できなかったファイルのリストを取得します。
        /// </summary>
        public List<string> FileNames { get; private set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public DeleteOperationException()
        {
            // FileNames is never null when the parameterless or message constructor is used.
            FileNames = new List<string>();
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="message">メッセージ</param>
        public DeleteOperationException(string message) : base(message)
        {
            FileNames = new List<string>();
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="fileNames">削除できなかったファイルのリスト</param>
        public DeleteOperationException(List<string> fileNames)
        {
            // The list is stored as given. AllDeleteFile fills it with full paths for per-monitor
            // markers and bare marker names for the others.
            this.FileNames = fileNames;
        }

    }

    /// <summary>
    /// 起動操作の実行で起こる例外
    /// </summary>
    public class OperationException : Exception
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public OperationException() { }
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="message">メッセージ</param>
        public OperationException(string message) : base(message) { }
    }

}
