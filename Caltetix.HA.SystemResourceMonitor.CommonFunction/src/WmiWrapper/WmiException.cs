using System;

namespace Caltetix.HA.SystemResourceMonitor.WmiWrapper
{
	/// <summary>
	/// WMI の取得に失敗したときの例外です。
	/// </summary>
	public class WmiException : Exception
	{
		/// <summary>
		/// エラーメッセージ
		/// </summary>
		public string ErrorMsg { get; private set; }

		/// <summary>
		/// WMI のステータスコード
		/// </summary>
		public uint ErrorID { get; private set; }

		/// <summary>
		/// WMI クラス名
		/// </summary>
		public string ClassName { get; private set; }

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="errorMsg">エラーメッセージ</param>
		/// <param name="errorID">WMI のステータスコード</param>
		/// <param name="className">WMI クラス名</param>
		public WmiException(string errorMsg, uint errorID, string className)
			: base(errorMsg)
		{
			ErrorMsg = errorMsg;
			ErrorID = errorID;
			ClassName = className;
		}
	}
}
