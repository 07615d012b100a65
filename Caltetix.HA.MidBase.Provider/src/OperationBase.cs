/*
 * Runs a subclass's Worker logic either on the calling thread or on a worker thread started
 * through the delegate's BeginInvoke, and tracks its state through the Exception, IsBusy, IsAsync
 * and IsCompleted properties. Init resets that state at each start, and OperationCompleted records
 * the outcome, wakes waiters and closes the event handles. For async runs two manual-reset events
 * are created before the worker starts: one is set once the worker has recorded its thread, so
 * CancelAsync can abort it, and the other is set on completion, so WaitAsync can return.
 * Subclasses may call OperationCompleted from inside Worker themselves; the later call is then
 * ignored.
 */
using System;
using System.Threading;

using Caltetix.HA.MidBase.Util;

namespace Caltetix.HA.MidBase.Provider
{
    /// <summary>
    /// 全OperationクラスのBase
    /// </summary>
    public abstract class OperationBase : IOperation
    {
        /// <summary>
        /// 名前
        /// </summary>
        string name;

        Object statusLock = new object();

        /// <summary>
        /// 非同期ロジックを実行中のスレッド
        /// </summary>
        Thread asyncThread;

        /// <summary>
        /// 非同期実行中に本体スレッドを停止させないためのロックオブジェクト
        /// </summary>
        EventWaitHandle asyncExecWaitHandle;

        /// <summary>
        /// 非同期スレッド実行中に本体スレッドを処理させないためのロックオブジェクト
        /// </summary>
        EventWaitHandle asyncThreadWaitHandle;

        /// <summary>
        /// [プロパティ] 例外
        /// </summary>
        public Exception Exception { get; private set; }

        /// <summary>
        /// [プロパティ] 実行中
        /// </summary>
        public bool IsBusy { get; private set; }

        /// <summary>
        /// [プロパティ] 非同期実行中
        /// </summary>
        public bool IsAsync { get; private set; }

        /// <summary>
        /// [プロパティ] 実行完了
        /// </summary>
        public bool IsCompleted { get; private set; }

        /// <summary>
        /// [コンストラクタ]
        /// </summary>
        protected OperationBase()
        {
            // Stored once so log messages carry the concrete subclass's type name rather than
            // OperationBase.
            name = GetType().Name;
        }

        /// <summary>
        /// [メソッド] 初期化
        /// </summary>
        /// <param name="asyncStart"></param>
        private void Init(bool asyncStart)
        {
            // Called at the start of every run, so an instance can be invoked again; the previous
            // Exception is cleared and IsBusy turns true before any event handle exists.
            IsBusy = true;
            Exception = null;
            IsCompleted = false;
            IsAsync = asyncStart;
        }

        /// <summary>
        /// [メソッド] 全操作を完了する(Worker関数内から呼び出される)
        /// </summary>
        /// <param name="exception"></param>
        protected void OperationCompleted(Exception exception)
        {
            // Makes completion happen once per run: if Worker already called this, the second call
            // from Invoke or AsyncWorker returns without overwriting Exception or logging again.
            if (IsCompleted)
            {
                return;
            }

            Exception = exception;

            IsBusy = false;
            IsCompleted = true;

            // The completion event is set before Cleanup closes it, so threads already blocked in
            // WaitAsync wake; a wait begun after the close raises ObjectDisposedException, which
            // WaitUntilUnlockAsyncExecution swallows.
            if (IsAsync)
            {
                UnlockAsyncExecution();
            }

            Cleanup();

            // A null exception means success; otherwise the exception is included in the failure
            // trace.
            if (exception == null)
            {
                LogUtilCLP.Trace(String.Format(Resource.SuccessOperationCompleted, name));
            }
            else
            {
                LogUtilCLP.Trace(String.Format(Resource.FailedOperationCompleted, name, exception));
            }
        }

        /// <summary>
        /// [メソッド] 本体ロジック(継承したクラスで実装)
        /// </summary>
        protected abstract void Worker();

        /// <summary>
        /// [メソッド] 同期的にロジックを実行する
        /// </summary>
        public void Invoke()
        {
            Init(false);

            LogUtilCLP.Trace(String.Format(Resource.OperationInvoked, name));

            // Worker runs on the caller's thread, and its exceptions are captured in Exception
            // instead of being rethrown to the caller.
            try
            {
                Worker();
                OperationCompleted(null);
            }
            catch (Exception e)
            {
                OperationCompleted(e);
            }
        }

        /// <summary>
        /// [メソッド] 非同期的にロジックを実行する
        /// </summary>
        public void InvokeAsync()
        {
            Init(true);

            // Both events are created before the worker is queued, so the worker's
            // UnlockAsyncThread never finds a null handle.
            LockAsyncExecution();
            LockAsyncThread();

            LogUtilCLP.Trace(String.Format(Resource.OperationInvokedAsync, name));

            AsyncWorkerDelegate asyncWorkerDelegate = new AsyncWorkerDelegate(AsyncWorker);
            // Returns immediately; the delegate itself is passed as state so the callback can call
            // EndInvoke on it.
            asyncWorkerDelegate.BeginInvoke(new AsyncCallback(AsyncWorkerCallback), asyncWorkerDelegate);
        }

        /// <summary>
        /// [メソッド] [__メソッド] 非同期ロジック実行
        /// </summary>
        private void AsyncWorker()
        {
            try
            {
                // The thread is recorded before the thread event is set, so CancelAsync, which
                // waits on that event, sees the running thread to abort.
                asyncThread = Thread.CurrentThread;
                UnlockAsyncThread();
                Worker();
                OperationCompleted(null);
            }
            catch (Exception e)
            {
                OperationCompleted(e);
            }
            finally
            {
                // Cleared on every exit so a later CancelAsync does not abort a thread that has
                // moved on to other work.
                asyncThread = null;
            }
        }

        /// <summary>
        /// [メソッド] [__メソッド] 非同期ロジック完了コールバック
        /// </summary>
        /// <param name="asyncResult"></param>
        private void AsyncWorkerCallback(IAsyncResult asyncResult)
        {
            AsyncWorkerDelegate asyncWorkerDelegate = (AsyncWorkerDelegate)asyncResult.AsyncState;

            try
            {
                // EndInvoke completes the asynchronous delegate call; AsyncWorker already catches
                // Worker's exceptions itself, so anything caught here is only traced.
                asyncWorkerDelegate.EndInvoke(asyncResult);
            }
            catch (Exception e)
            {
                LogUtilCLP.Trace(String.Format(Resource.FailedEndInvoke, e));
            }
        }

        /// <summary>
        /// [メソッド(Interface)] ロジックの実行完了を待機する(待機時間無限)
        /// </summary>
        public void WaitAsync()
        {
            // Returns at once when no run is active; otherwise blocks with no timeout, 0 being the
            // value that means unbounded.
            if (!IsBusy)
            {
                return;
            }

            WaitUntilUnlockAsyncExecution(0);
        }

        /// <summary>
        /// [メソッド(Interface)] ロジックの実行完了を待機する(任意の待機時間)
        /// </summary>
        /// <param name="time"></param>
        public void WaitAsync(int time)
        {
            if (!IsBusy)
            {
                return;
            }

            // Same as the parameterless overload except that the wait is bounded by time, given in
            // seconds.
            WaitUntilUnlockAsyncExecution(time);
        }

        /// <summary>
        /// [メソッド(Interface)] ロジックの実行を中断する
        /// </summary>
        public void CancelAsync()
        {
            if (!IsBusy)
            {
                return;
            }

            // Waits until the worker has stored its thread so the abort cannot run ahead of that
            // assignment; for a synchronous run asyncThread stays null and nothing is aborted.
            WaitUntilUnlockAsyncThread();

            try
            {
                if (asyncThread != null)
                {
                    // Aborting raises an exception inside AsyncWorker, whose catch passes it to
                    // OperationCompleted as the run's Exception.
                    asyncThread.Abort();
                }
            }
            catch
            {
                // 意図的に何もしない
            }
        }

        /// <summary>
        /// [メソッド] イベントオブジェクト解放
        /// </summary>
        private void Cleanup()
        {
            // The handles are closed but the fields keep the closed objects; the next async run
            // replaces them, and waits on closed ones are caught as ObjectDisposedException.
            if (asyncExecWaitHandle != null)
            {
                asyncExecWaitHandle.Close();
            }

            if (asyncThreadWaitHandle != null)
            {
                asyncThreadWaitHandle.Close();
            }
        }

        /// <summary>
        /// [メソッド] [__メソッド] 操作ロック
        /// </summary>
        private void LockAsyncExecution()
        {
            // Manual reset keeps the event signalled after Set, so every waiter, including ones
            // arriving later but before Cleanup, passes.
            asyncExecWaitHandle = new EventWaitHandle(false, EventResetMode.ManualReset);
            asyncExecWaitHandle.Reset();
        }

        /// <summary>
        /// [メソッド] [__メソッド] 操作ロック解除
        /// </summary>
        private void UnlockAsyncExecution()
        {
            if (asyncExecWaitHandle == null)
            {
                return;
            }
            
            asyncExecWaitHandle.Set();
        }

        /// <summary>
        /// [メソッド] [__メソッド] 操作ロック解除を待機する
        /// </summary>
        /// <param name="time"></param>
        private void WaitUntilUnlockAsyncExecution(int time)
        {
            try
            {
                if (asyncExecWaitHandle == null)
                {
                    return;
                }

                // 0 selects an unbounded wait; any other value is seconds, so WaitAsync(5) waits
                // up to 5000 ms, and the timed-out result of WaitOne is ignored, so the caller
                // simply returns.
                if (time == 0)
                {
                    asyncExecWaitHandle.WaitOne();
                }
                else
                {
                    asyncExecWaitHandle.WaitOne(time * 1000, false);
                }
            }
            catch (ObjectDisposedException)
            {
                // 意図的に何もしない
            }
        }

        /// <summary>
        /// [メソッド] [__メソッド] 非同期スレッドロック
        /// </summary>
        private void LockAsyncThread()
        {
            // Signalled by AsyncWorker once asyncThread is set; CancelAsync blocks on it.
            asyncThreadWaitHandle = new EventWaitHandle(false, EventResetMode.ManualReset);
            asyncThreadWaitHandle.Reset();
        }

        /// <summary>
        /// [メソッド] [__メソッド] 非同期スレッドロック解除
        /// </summary>
        private void UnlockAsyncThread()
        {
            if (asyncThreadWaitHandle == null)
            {
                return;
            }

            asyncThreadWaitHandle.Set();
        }

        /// <summary>
        /// [メソッド] [__メソッド] 非同期スレッドロック解除を待機する
        /// </summary>
        private void WaitUntilUnlockAsyncThread()
        {
            try
            {
                if (asyncThreadWaitHandle == null)
                {
                    return;
                }

                // No timeout: CancelAsync blocks until the worker thread has started and recorded
                // itself.
                asyncThreadWaitHandle.WaitOne();                
            }
            catch (ObjectDisposedException)
            {
                // 意図的に何もしない
            }
        }

        /// <summary>
        /// [デリゲート] 非同期ロジック
        /// </summary>
        private delegate void AsyncWorkerDelegate();
    }
}
