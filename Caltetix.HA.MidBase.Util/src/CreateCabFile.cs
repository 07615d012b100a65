/*
 * Runs CabUtil.CreateCabByFile on a thread-pool thread started through a delegate's BeginInvoke,
 * while the calling thread polls once a second until the worker reports completion. Two
 * manual-reset wait handles link the threads: one opens when the worker has recorded its thread,
 * so a cancel can find it, and the other opens when the work finishes, so a cancel can wait for
 * it. If CabUtil stays IDLE for CabCheckInterval seconds without completion, the worker thread is
 * aborted and awaited. Errors caught on the worker are kept in fields and rethrown on the caller
 * as CreateCabException.
 */
using System;
using System.Threading;

namespace Caltetix.HA.MidBase.Util
{
	public class CreateCabFile
	{
		private Thread createCabThread;
		private bool isBusy, isCompleted;
		private Exception exception;
		private CabUtilException cuexception;

		EventWaitHandle createCabExecWaitHandle = null;
		EventWaitHandle createCabThreadWaitHandle = null;

		private delegate void CreateCabWorkerDelegate(string fileName, string cabFileName);

		//cab形式に圧縮するメソッド
		/// <summary>
		/// CabUtil.CreateCabByFileメソッドを別スレッドで実行します。
		/// </summary>
		/// <param name="fileName">格納対象のファイル名</param>
		/// <param name="cabFileName">出力するcab形式のファイル名</param>
		public void CreateCab( string fileName, string cabFileName)
		{
			//cab圧縮状態初期化
			Init();
			// Both handles must exist before the worker starts, or its Unlock calls would find
			// null and signal nothing.
			LockCreateCabExecution();
			LockCreateCabThread();

			CreateCabWorkerDelegate deleg = new CreateCabWorkerDelegate(CreateCabWorker);
			// 非同期にスレッド開始
			deleg.BeginInvoke( fileName, cabFileName, new AsyncCallback(CreateCabWorkerCallback), deleg);
			// The idle timer starts at launch and restarts on every poll that sees CabUtil busy.
			// With the default interval of 60, a job that stays IDLE from the start is cancelled
			// about 60 polls later.
			DateTime lastLiveTime = DateTime.Now;
			while (true)
			{
				// Set by the worker thread through OperationCompleted.
				if( isCompleted)
					//正常終了した場合はループを抜ける
					break;
				//CreateCab中以外
				else if(CabUtil.Status() == CabStatus.IDLE)
				{
					DateTime now = DateTime.Now;
					//cab圧縮対象ファイルが増えずにingファイルが1分以上生成されない場合
					if ((now - lastLiveTime).TotalSeconds >= Caltetix.HA.MidBase.Util.Properties.Settings.Default.CabCheckInterval)
					{
						//強制ストップする
						CancelCreateCab();
						// After Abort, ThreadAbortException lands in the worker's catch
						// (Exception), which calls OperationCompleted and opens this handle. That
						// also sets exception, so the cancelled call ends by throwing
						// CreateCabException.
						WaitCreateCab();
						break;
					}
				}
				else
				{
					lastLiveTime = DateTime.Now;
				}

				Thread.Sleep(1 * 1000);
			}

			// At most one of the two fields is set, because OperationCompleted keeps only the
			// first completion. A CabUtil error passes on its error code as the message.
			if (cuexception != null)
				throw new CreateCabException(cuexception.ErrorCode.ToString());

			if (exception != null)
				throw new CreateCabException();
		}

		private void Init()
		{
			this.isBusy = true;
			isCompleted = false;
			exception = null;
			cuexception = null;
		}
		private void CreateCabWorker(string fileName, string cabFileName)
		{
			try
			{
				// The thread is recorded before the handle opens, so CancelCreateCab, which waits
				// on that handle, sees it.
				createCabThread = Thread.CurrentThread;
				UnlockCreateCabThread();

				CabUtil.CreateCabByFile(fileName, cabFileName);
				// The cast picks the CabUtilException overload, and null marks success with both
				// error fields left null.
				OperationCompleted((CabUtilException)null);
			}
			catch (CabUtilException ex)
			{
				OperationCompleted(ex);
			}
			catch (Exception ex)
			{
				OperationCompleted(ex);
			}
			finally
			{
				// Cleared so that CancelCreateCab finds nothing to abort once the worker has
				// ended.
				createCabThread = null;
			}
		}
		private void CreateCabWorkerCallback(IAsyncResult asyncResult)
		{
			CreateCabWorkerDelegate deleg = (CreateCabWorkerDelegate)asyncResult.AsyncState;
			
			//非同期メソッドのスレッドに例外が発生しても無視する。
			try
			{
				// EndInvoke ends the asynchronous call; its exceptions are ignored because the
				// worker has already recorded them.
				deleg.EndInvoke(asyncResult);
			}
			catch
			{}
		}

		protected void OperationCompleted(Exception exception)
		{
			// Only the first completion is kept, so a later call cannot overwrite the stored
			// result.
			if (this.isCompleted)
				return;

			this.exception = exception;
			this.isBusy = false;
			this.isCompleted = true;

			//エントリロック解除
			UnlockCreateCabExecution();

			//後始末
			Cleanup();
		}

		protected void OperationCompleted(CabUtilException exception)
		{
			if (this.isCompleted)
				return;

			this.cuexception = exception;
			this.isBusy = false;
			this.isCompleted = true;

			//エントリロック解除
			UnlockCreateCabExecution();

			//後始末
			Cleanup();
		}

		private void CancelCreateCab()
		{
			if (!this.isBusy)
				return;

			// If Cleanup has already closed the handle, the wait ends at once through the caught
			// ObjectDisposedException.
			WaitUntilUnlockCreateCabThread();

			try
			{
				if(createCabThread != null)
					createCabThread.Abort();
			}
			catch {}
		}

		/// <summary>
		/// The handles are closed but not set to null, so later waits rely on catching
		/// ObjectDisposedException.
		/// </summary>
		private void Cleanup()
		{
			// 解放処理
			if (createCabExecWaitHandle != null)
			{
				// エントリをロック解除する(オブジェクトを解放する)
				createCabExecWaitHandle.Close();
			}

			if (createCabThreadWaitHandle != null)
			{
				// エントリをロック解除する(オブジェクトを解放する)
				createCabThreadWaitHandle.Close();
			}
		}

		private void WaitCreateCab()
		{
			if (!isBusy)
				return;

			//エントリがあいてなければ待つ。
			WaitUntilUnlockCreateCabExecution();
		}

		private void LockCreateCabExecution()
		{
			// The handle is manual-reset and starts unsignaled. Once Set, it lets every waiter
			// through until it is closed.
			createCabExecWaitHandle = new
					EventWaitHandle(false, EventResetMode.ManualReset);
			createCabExecWaitHandle.Reset();
		}

		private void LockCreateCabThread()
		{
			createCabThreadWaitHandle = new
					EventWaitHandle(false, EventResetMode.ManualReset);
			createCabThreadWaitHandle.Reset();
		}

		private void WaitUntilUnlockCreateCabExecution()
		{
			try
			{
				if (createCabExecWaitHandle == null)
					return;

				// エントリがロック解除されるまで待つ
				createCabExecWaitHandle.WaitOne();
			}
			catch (ObjectDisposedException)
			{}
		}

		private void WaitUntilUnlockCreateCabThread()
		{
			try
			{
				if (createCabThreadWaitHandle == null)
					return;

				// エントリがロック解除されるまで待つ
				createCabThreadWaitHandle.WaitOne();
			}
			catch (ObjectDisposedException)
			{}
		}

		private void UnlockCreateCabExecution()
		{
			if (createCabExecWaitHandle == null)
				return;

			// エントリをロック解除する(呼び出しは中断されない)
			createCabExecWaitHandle.Set();
		}

		private void UnlockCreateCabThread()
		{
			if (createCabThreadWaitHandle == null)
				return;

			// エントリをロック解除する(呼び出しは中断されない)
			createCabThreadWaitHandle.Set();
		}

	}

	/// <summary>
	/// cab形式に圧縮する処理で発生した例外を表します。
	/// </summary>
	public class CreateCabException : Exception
	{
		/// <summary>
		/// 新しいインスタンスを既定のプロパティで初期化します。	
		/// </summary>
		public CreateCabException()
		{
		}

		/// <summary>
		///	指定したエラー メッセージを使用して、新しいインスタンスを初期化します。
		/// </summary>
		/// <param name="message">例外の原因を説明するエラーメッセージ。</param>
		public CreateCabException(string message) 
			: base(message)
		{
		}
	}
}
