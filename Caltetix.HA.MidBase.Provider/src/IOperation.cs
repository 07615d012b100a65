using System;

namespace Caltetix.HA.MidBase.Provider
{
    /// <summary>
    /// プロバイダによる処理操作を表すインターフェース
    /// 
    /// 処理(ロジック)の実行を開始・中断すると同時に、例外や状態のフィードバックを提供する
    /// 
    /// [実装クラス]
    /// ・OperationBase
    /// </summary>
    public interface IOperation
    {
        /// <summary>
        /// [プロパティ] 例外情報
        /// </summary>
        Exception Exception { get; }

        /// <summary>
        /// [プロパティ] 実行中
        /// </summary>
        bool IsBusy { get; }

        /// <summary>
        /// [プロパティ] 非同期実行中
        /// </summary>
        bool IsAsync { get; }

        /// <summary>
        /// [プロパティ] 実行完了
        /// </summary>
        bool IsCompleted { get; }

        /// <summary>
        /// [メソッド] 処理操作(ロジックの開始)
        /// </summary>
        void Invoke();

        /// <summary>
        /// [メソッド] 非同期処理操作(ロジックの開始)
        /// </summary>
        void InvokeAsync();

        /// <summary>
        /// [メソッド] 待機
        /// </summary>
        void WaitAsync();

        /// <summary>
        /// [メソッド] 待機(任意の時間)
        /// </summary>
        /// <param name="time"></param>
        void WaitAsync(int time);

        /// <summary>
        /// [メソッド] 処理操作を中断(ロジックの停止)
        /// </summary>
        void CancelAsync();
    }
}
