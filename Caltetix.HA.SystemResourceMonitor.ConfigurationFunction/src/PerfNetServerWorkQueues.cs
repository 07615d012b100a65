/*
 * Turns one sample of server work-queue counters, given as a string-to-string dictionary, into
 * typed read-only properties stamped with the caller's collection time. Thread, work-item, client
 * and queue counts are read as uint; byte and operation values, frequencies and timestamps as
 * ulong; Caption, Description and Name as strings. Each lookup uses the property's name as the
 * key, and a missing or unparsable value becomes 0 or "" instead of throwing. The class keeps a
 * single snapshot and derives nothing from it.
 */
using System.Collections.Generic;

namespace Caltetix.HA.SystemResourceMonitor.ConfigurationFunction
{
    /// <summary>
    /// PerfNetServerWorkQueuesクラスです。
    /// </summary>
    public class PerfNetServerWorkQueues : SRMTableBase
    {
        /// <summary>アクティブを処理しているスレッドの数 </summary>
        public uint ActiveThreads { get; private set; }

        /// <summary>現在クライアントからの作業を待っている待機のスレッドの数 </summary>
        public uint AvailableThreads { get; private set; }

        /// <summary>サーバは、クライアントの要求を処理することができる作業項目の数 </summary>
        public uint AvailableWorkItems { get; private set; }

        /// <summary>サーバが別のリソース（ないブロック）を要求しなければならない回数、全ての使用可能ブロックが現在利用中である </summary>
        public uint BorrowedWorkItems { get; private set; }

        /// <summary>サーバが受けるビットが最初の1秒当たりに、1つの一定の仮定で、実行された時の速度を考慮しながらネットワークを横切って受け取られた / ビットが受けるに、それが受け取られてからそれを速度において一定を仮定するために、見込んだ速度でネットワークを横切られて受け取られた </summary>
        public ulong BytesReceivedPerSec { get; private set; }

        /// <summary>サーバが送るビットが最初の1秒当たりに、1つの一定の仮定で、実行された時の速度を考慮しながらネットワークを横切って送られた / ビットがそれが送られた後、速度において一定を仮定するために見込んだ速度でネットワークを横切って送られた </summary>
        public ulong BytesSentPerSec { get; private set; }

        /// <summary>サーバ／ビットは、速度が最初の一定の仮定で行われた1秒当たりに、ネットワークを通して送られ、受けられた / ビット、 それ、速度において一定, それを移したという予定された速度でネットワークを通して受けられたと一緒に送られた </summary>
        public ulong BytesTransferredPerSec { get; private set; }

        /// <summary>短縮された記述 </summary>
        public string Caption { get; private set; }

        /// <summary>データは、追加された1秒当たりのコンテキストQueueで送った内容の数を示す。コンテキストブロック・キューはサーバに対してネットワーク要求の処理のために編成されている処理キューです。</summary>
        public uint ContextBlocksQueuedPerSec { get; private set; }

        /// <summary>クライアントはそれぞれ、ログオンセッションまたはサーバに対してメッセージブロック（SMB）を運用するネットワーク要求の認証を行う機能となっています。クライアントは現在サーバにログオンする数を示す。</summary>
        public uint CurrentClients { get; private set; }

        /// <summary>記述 </summary>
        public string Description { get; private set; }

        /// <summary>カウンタ頻度 </summary>
        public ulong Frequency_Object { get; private set; }

        /// <summary>カウンタ頻度 </summary>
        public ulong Frequency_PerfTime { get; private set; }

        /// <summary>カウンタ頻度 </summary>
        public ulong Frequency_Sys100NS { get; private set; }

        /// <summary>名 </summary>
        public string Name { get; private set; }

        /// <summary>サーバに対してネットワーク要求を示すデータは、現在、処理の次々とキューについています。作業項目についての確認の前にこのキューの向こう側にそれを待たなければならない他のネットワーク要求がないので、他の物はこのキュー内で長くこの機能で待たなければならない、すぐにアクセスする場合があり得る./ コンテキスト・ブロック・キュー長 </summary>
        public uint QueueLength { get; private set; }

        /// <summary>要求された生のプロパティはデータが利用できるとすぐ発表するレートを示す。Rate プロパティ　は受け取られた情報の単位で構成された；それらはリクエストを満足させるために、失敗したか、またはキャンセルした場合、バイトのように物理ディスクスワップファイル、シリアル・ポート、ネットワークサーバは受け取られた情報を移す。</summary>
        public ulong ReadBytesPerSec { get; private set; }

        /// <summary>要求された生（ない比）のプロパティは、情報の読書きの端でどんな種類のリクエストがコンピュータによって処理されるかのレートを示す。／ Read IOPS </summary>
        public ulong ReadOperationsPerSec { get; private set; }

        /// <summary>タイムスタンプ・オブジェクト </summary>
        public ulong Timestamp_Object { get; private set; }

        /// <summary>タイムスタンプ・オブジェクト </summary>
        public ulong Timestamp_PerfTime { get; private set; }

        /// <summary>タイムスタンプ・オブジェクト </summary>
        public ulong Timestamp_Sys100NS { get; private set; }

        /// <summary>取扱われた全てのバイト / 合計バイト </summary>
        public ulong TotalBytesPerSec { get; private set; }

        /// <summary>取扱われた転送一般の計数 </summary>
        public ulong TotalOperationsPerSec { get; private set; }

        /// <summary>作業項目が共有リソースブロックから借りられたが、もう入手できない場合の一定の期間の履歴。／連動された作業項目の公表された数 </summary>
        public uint WorkItemShortages { get; private set; }

        /// <summary>要求された生の（ない比）のプロパティは、受け取られた情報が典型的なディスク、メモリ、ポートまたはリンクで書かれたレートを示す。／バイト・プロパティは受け取られた情報の単位で構成された；それらはスワップファイル、メモリ、シリアル・ポートまたはネットワークリンクにおいて典型的な物理的ディスクを移された。 </summary>
        public ulong WriteBytesPerSec { get; private set; }

        /// <summary>要求された生（ない比）のプロパティは、情報の、それへの端からどんな種類のリクエストがコンピュータによって処理されるかを表現する。Write IOPS </summary>
        public ulong WriteOperationsPerSec { get; private set; }

        /// <summary>コンストラクタ </summary>
        /// <param name="obj">値オブジェクト</param>
        public PerfNetServerWorkQueues(Dictionary<string, string> obj, string collectTime)
        {
            // collectTime is stored unchecked; the constructor does not parse or validate it.
            CollectTime = collectTime;
            // The thread counts are uint, so a value above 4294967295 or with a minus sign fails
            // to parse and is stored as 0.
            ActiveThreads = Common.GetValueToUInt32(obj, "ActiveThreads");
            AvailableThreads = Common.GetValueToUInt32(obj, "AvailableThreads");
            // AvailableWorkItems and BorrowedWorkItems are parsed independently; no relation
            // between them is checked.
            AvailableWorkItems = Common.GetValueToUInt32(obj, "AvailableWorkItems");
            BorrowedWorkItems = Common.GetValueToUInt32(obj, "BorrowedWorkItems");
            // Byte values are ulong and stored as received; a fractional string such as "1024.5"
            // fails integer parsing and becomes 0.
            BytesReceivedPerSec = Common.GetValueToUInt64(obj, "BytesReceivedPerSec");
            BytesSentPerSec = Common.GetValueToUInt64(obj, "BytesSentPerSec");
            // BytesTransferredPerSec is read on its own; nothing here checks that it equals sent
            // plus received.
            BytesTransferredPerSec = Common.GetValueToUInt64(obj, "BytesTransferredPerSec");
            // A missing Caption gives "" because GetValueToString catches the lookup failure.
            Caption = Common.GetValueToString(obj, "Caption");
            // ContextBlocksQueuedPerSec is read as uint while the other per-second values use
            // ulong, so its ceiling is 4294967295.
            ContextBlocksQueuedPerSec = Common.GetValueToUInt32(obj, "ContextBlocksQueuedPerSec");
            // CurrentClients is a snapshot count; 0 can mean no clients or an absent key.
            CurrentClients = Common.GetValueToUInt32(obj, "CurrentClients");
            Description = Common.GetValueToString(obj, "Description");
            // The three frequencies and the three timestamps are kept as raw ulong values; no rate
            // is computed from them here.
            Frequency_Object = Common.GetValueToUInt64(obj, "Frequency_Object");
            Frequency_PerfTime = Common.GetValueToUInt64(obj, "Frequency_PerfTime");
            Frequency_Sys100NS = Common.GetValueToUInt64(obj, "Frequency_Sys100NS");
            // Name is read as text; an absent key gives "".
            Name = Common.GetValueToString(obj, "Name");
            // QueueLength is a uint, so a negative or fractional value is stored as 0.
            QueueLength = Common.GetValueToUInt32(obj, "QueueLength");
            // Read and write values are parsed separately, each defaulting to 0 on its own.
            ReadBytesPerSec = Common.GetValueToUInt64(obj, "ReadBytesPerSec");
            ReadOperationsPerSec = Common.GetValueToUInt64(obj, "ReadOperationsPerSec");
            // Timestamps parse as ulong, so a value that does not fit 64 bits becomes 0, not a
            // truncated number.
            Timestamp_Object = Common.GetValueToUInt64(obj, "Timestamp_Object");
            Timestamp_PerfTime = Common.GetValueToUInt64(obj, "Timestamp_PerfTime");
            Timestamp_Sys100NS = Common.GetValueToUInt64(obj, "Timestamp_Sys100NS");
            // TotalBytesPerSec is a separate value; nothing here checks it against the read and
            // write bytes.
            TotalBytesPerSec = Common.GetValueToUInt64(obj, "TotalBytesPerSec");
            TotalOperationsPerSec = Common.GetValueToUInt64(obj, "TotalOperationsPerSec");
            // WorkItemShortages is a uint and defaults to 0 when missing.
            WorkItemShortages = Common.GetValueToUInt32(obj, "WorkItemShortages");
            WriteBytesPerSec = Common.GetValueToUInt64(obj, "WriteBytesPerSec");
            // WriteOperationsPerSec is the last value read; no cross-check between values follows.
            WriteOperationsPerSec = Common.GetValueToUInt64(obj, "WriteOperationsPerSec");
        }
    }
}
